/*
 * Asks the common mobile service for reward incentives on one item and reads back the reward
 * amount. The request writes an items block describing the item, a fixed requester and a list that
 * asks only for reward incentives. The response walks a fixed chain of nested elements and keeps
 * the amount only when every level exists.
 */
#region

using System.Xml.Linq;
using eBay.Common.eBay.API.Support;

#endregion

namespace eBay.Common.eBay.API.Services.CommonMobileApp
{
    public class GetItemIncentivesRequest : CommonMobileAppRequest
    {
        public string ItemId;
        public string TransactionId;
        /// <summary>
        /// Defaults to 1 in the constructor and is sent as its decimal string.
        /// </summary>
        public int Quantity;

        public GetItemIncentivesRequest() : base("getItemIncentivesRequest")
        {
            verb = "getItemIncentives";
            ResponseClass = typeof (GetItemIncentivesResponse);
            Quantity = 1;
        }

        internal override void BuildRequest()
        {
            base.BuildRequest();

            XElement element;

            // items
            XElement listNode = new XElement(_serviceNS + "items");
            if (listNode != null)
            {
                // itemId
                if (!string.IsNullOrEmpty(ItemId))
                {
                    // A null or empty ItemId leaves itemId out entirely rather than sending an
                    // empty element.
                    element = new XElement(_serviceNS + "itemId", ItemId);
                    listNode.Add(element);
                }

                // transactionId
                if (!string.IsNullOrEmpty(TransactionId))
                {
                    element = new XElement(_serviceNS + "transactionId", TransactionId);
                }
                else
                {
                    // With no transaction the value -1 is sent in its place, so transactionId is
                    // always present.
                    element = new XElement(_serviceNS + "transactionId", "-1");
                }
                listNode.Add(element);

                // itemVariationId
                element = new XElement(_serviceNS + "itemVariationId", "0");
                listNode.Add(element);

                // quantity
                element = new XElement(_serviceNS + "quantity", Quantity.ToString());
                listNode.Add(element);

                // entityType
                element = new XElement(_serviceNS + "entityType", "ITEM");
                listNode.Add(element);

                this.AddNodeToXmlBodyRootNode(listNode);
            }

            // requester
            element = new XElement(_serviceNS + "requester", "viewitem");
            // The requester is the fixed value viewitem, added at the body root after the items
            // block.
            this.AddNodeToXmlBodyRootNode(element);

            // incentiveType
            listNode = new XElement(_serviceNS + "incentiveTypeList");
            // Only the REWARD incentive type is requested.
            element = new XElement(_serviceNS + "incentiveType", "REWARD");
            listNode.Add(element);
            this.AddNodeToXmlBodyRootNode(listNode);
        }
    }

    public class GetItemIncentivesResponse : CommonMobileAppResponse
    {
        public double RewardsAmount;

        /// <summary>
        /// Reached only once content is ready and only on success; in every other case
        /// RewardsAmount stays 0.
        /// </summary>
        internal override void ProcessResponse()
        {
            if (Success())
            {
                XElement element = this.contentNode.Element(serviceNS + "itemRewardsIncentive");
                if (element != null)
                {
                    XElement rewardList =  element.Element(serviceNS + "rewardsIncentiveList");
                    if (rewardList != null)
                    {
                        // Element returns the first match, so only the first rewardsIncentive in
                        // the list is read.
                        element = rewardList.Element(serviceNS + "rewardsIncentive");
                        if (element != null)
                        {
                            XElement result = element.Element(serviceNS + "rewardsResult");
                            if (result != null)
                            {
                                element = result.Element(serviceNS + "rewardsAmount");
                                if (element != null)
                                {
                                    // Reads a rewardsAmount child nested inside the rewardsAmount
                                    // element just found, with 0 passed as the default.
                                    RewardsAmount = element.GetChildDouble(serviceNS + "rewardsAmount", 0);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
