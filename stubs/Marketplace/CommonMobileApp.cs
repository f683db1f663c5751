// Stand-in for the marketplace's common mobile app service (getItemIncentives): the rewards a
// purchase of the item earns, two percent of its price times the quantity.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        public static readonly XNamespace Cma = "http://www.ebay.com/marketplace/mobileor/v1/commonservices";

        private Reply GetItemIncentives(Call call)
        {
            XElement items = call.Body.Element(Cma + "items");
            string itemId = (string)items?.Element(Cma + "itemId");
            MarketplaceState.Item item = itemId == null ? null : State.FindItem(itemId);
            if (item == null)
                return new Reply
                {
                    Xml = new XElement(Cma + "getItemIncentivesResponse", new XElement(Cma + "Ack", "Failure"),
                        new XElement(Cma + "Errors", new XElement(Cma + "errorId", "1001"), new XElement(Cma + "message", "Invalid item ID."),
                            new XElement(Cma + "severity", "Error"), new XElement(Cma + "category", "Request")))
                };
            int quantity = (int?)items.Element(Cma + "quantity") ?? 1;
            decimal reward = Math.Round(item.Price * quantity * 0.02m, 2);
            return new Reply
            {
                Xml = new XElement(Cma + "getItemIncentivesResponse", new XElement(Cma + "Ack", "Success"),
                    new XElement(Cma + "itemRewardsIncentive", new XElement(Cma + "rewardsIncentiveList", new XElement(Cma + "rewardsIncentive",
                        new XElement(Cma + "rewardsResult", new XElement(Cma + "rewardsAmount",
                            new XElement(Cma + "rewardsAmount", reward.ToString(CultureInfo.InvariantCulture)),
                            new XElement(Cma + "currency", item.Currency)))))))
            };
        }
    }
}
