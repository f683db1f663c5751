/*
 * Points a generic request at the deals feed: the current site id fills the settings URL
 * template's first placeholder, and DealFeedResponse parses the reply.
 */
using eBay.Common.eBay.API.Models.Deals;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Logging;

namespace eBay.Common.eBay.API.Services.Deals
{
    public class DealFeedRequest : GenericRequest
    {
        public DealFeedRequest()
        {
            ResponseClass = typeof(DealFeedResponse);
        }

        internal override string ApiUrl()
        {
            return string.Format(EbaySettings.Instance.DealFeedUrl, EbaySettings.Instance.CurrentSiteId);
        }
    }
}
