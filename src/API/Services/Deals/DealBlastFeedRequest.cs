using eBay.Common.eBay.API.Models.Deals;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Logging;

namespace eBay.Common.eBay.API.Services.Deals
{
    /// <summary>
    /// Plain GET of the deals XML feed named in the settings; there is no request body.
    /// </summary>
    public class DealBlastFeedRequest : GenericRequest
    {
        public DealBlastFeedRequest()
        {
            ResponseClass = typeof(DealBlastFeedResponse);
        }

        internal override string ApiUrl()
        {
            return EbaySettings.Instance.DealBlastFeedUrl;
        }
    }
}
