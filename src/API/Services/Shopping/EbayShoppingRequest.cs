/*
 * Base for every Shopping-service call: it sends requests to the configured Shopping service URL
 * and adds the Shopping headers after the base headers. Each subclass sets the call name through
 * verb and the response type through ResponseClass in its constructor, so both are ready before
 * any header is written.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Logging;
using System.Net;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Shopping
{
    public class EbayShoppingRequest : EbayRequest
    {
        #region Constructor

        public EbayShoppingRequest(string requestName) : base(requestName, "urn:ebay:apis:eBLBaseComponents")
        {
        }

        #endregion

        #region Configure

        internal override string ApiUrl()
        {
            return EbaySettings.Instance.ShoppingServiceUrl;
        }

        internal override void ConfigureURLRequestHeaders(HttpWebRequest urlRequest)
        {
            base.ConfigureURLRequestHeaders(urlRequest);

            var settings = EbaySettings.Instance;

            SetRequestHeaderValue(urlRequest, "X-EBAY-API-CALL-NAME", verb);

            SetRequestHeaderValue(urlRequest, "X-EBAY-API-APP-ID", settings.AppId);

            SetRequestHeaderValue(urlRequest, "X-EBAY-API-VERSION", settings.ShoppingServiceVersion);

            // The site enum is sent as its integer value, so a site whose enum value is 3 goes out
            // as "3".
            SetRequestHeaderValue(urlRequest, "X-EBAY-API-SITE-ID", string.Format("{0}", (int)settings.CurrentSiteId));

            SetRequestHeaderValue(urlRequest, "X-EBAY-API-REQUEST-ENCODING", "XML");
        }

        #endregion
    }
}
