using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Deals;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Deals
{
    /// <summary>
    /// Picks the first item in the feed flagged as a deal blast.
    /// </summary>
    public class DealBlastFeedResponse : XmlApiResponse
    {
        public DealItem DealBlast { get; set; }

        public DealBlastFeedResponse()
            : base("urn:ebay:apis:eBLBaseComponents")
        {
        }

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            // When content is ready this returns without parsing and Ack stays unset; parsing
            // follows only the not-ready branch.
            if (IsContentReady())
            {
                return;
            }

            // Ack is forced to Success because the feed carries no ack of its own.
            Ack = "Success";

            DealItem deal = null;

            // Get The "Item" elements.
            string itemId;
            bool isDealBlast;

            // The feed gives bare numbers, so every price takes the current site's currency.
            var currencyId = EbaySettings.Instance.CurrentSite.CurrencyId;

            var items = contentNode.Elements("Item");
            foreach (var f in items)
            {
                // Get the Item ID. Without it, the Deal is really only usefull to Merchants, not us.
                itemId = f.GetChildString(XName.Get("ItemId"));
                if (string.IsNullOrEmpty(itemId))
                {
                    continue;
                }

                // Dealblasts are a special paid option. Copied Deal Offs don't have them.
                isDealBlast = f.GetChildBool(XName.Get("IsDealBlast"));
                if (!isDealBlast)
                    continue;

                deal = new DealItem(ItemOriginType.Deals);
                deal.ItemId = itemId;
                deal.IsDealBlast = isDealBlast;

                // Populate some basic info, optional values are ignored.
                deal.Title = f.GetChildString(XName.Get("Title"));
                deal.SearchImage = f.GetChildString(XName.Get("Picture175Url"));

                deal.SavingsRate = f.GetChildString(XName.Get("SavingsRate"));

                deal.MSRP = new AmountType(f.GetChildDouble(XName.Get("MSRP")), currencyId);

                deal.CurrentPrice = new AmountType(f.GetChildDouble(XName.Get("ConvertedCurrentPrice")), currencyId);

                // I just want the top item. One is enough.
                break;
            }

            // DealBlast keeps its previous value when nothing matches.
            if (deal != null)
            {
                DealBlast = deal;
            }
        }
    }
}
