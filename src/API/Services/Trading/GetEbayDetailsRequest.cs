/*
 * Builds a GeteBayDetails call for one detail name and can aim it at a different eBay site. The
 * name goes into the body as DetailName. A site other than Unknown replaces the X-EBAY-API-SITEID
 * header after the base headers are applied. GetEbayDetailsResponse reads DetailName back from
 * this request to decide what to parse.
 */
using System;
using System.Xml.Linq;
using System.Net;
using eBay.Common.eBay.API.Models;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetEbayDetailsRequest : EbayTradingRequest
    {
        #region Fields

        // Input Request
        public string DetailName            { get; set; }
        /// <summary>
        /// Unknown, the constructor default, means no site header override is applied.
        /// </summary>
        public EbaySiteId OverrideSiteId    { get; set; }

        #endregion Fields

        #region Constructors

        public GetEbayDetailsRequest(string inDetailName
            , EbaySiteId inSiteId = EbaySiteId.Unknown)
            : base("GeteBayDetailsRequest") 
        {
            verb = "GeteBayDetails";
            ResponseClass = typeof(GetEbayDetailsResponse);
            DetailName  = inDetailName;
            OverrideSiteId = inSiteId;
        }
        #endregion

        #region Override

        /// <summary>
        /// The override sends the enum's integer value as text, so a member whose value is 3 is
        /// sent as "3".
        /// </summary>
        internal override void ConfigureURLRequestHeaders(HttpWebRequest urlRequest)
        {
            // Be sure to call the base to ensure all the default headers are applied.
            base.ConfigureURLRequestHeaders(urlRequest);

            // Now, override with our -specific header value
            if (OverrideSiteId != EbaySiteId.Unknown)
                this.SetRequestHeaderValue(urlRequest
                    , "X-EBAY-API-SITEID"
                    , String.Format("{0}", (int)OverrideSiteId));
        }

        internal override void BuildRequest()
        {
            base.BuildRequest();

            AddNodeToXmlBodyRootNode("DetailName", DetailName);
        }

        #endregion Override
    }
}
