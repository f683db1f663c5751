using System;
using System.Net;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Trading
{
    /// <summary>
    /// Base EBL-compliant request for eBay EBL web service calls. Subclass this for specific API requests
    /// </summary>
    public class EbayTradingRequest : EbayRequest
    {
        /// <summary>
        /// This element is used for sellers' convenience. It specifies fields to retrieve in the response.
        /// Default OutputSelector is empty.
        /// </summary>
        public String OutputSelector { get; set; }

        /// <summary>
        /// For subclassing use only
        /// </summary>
        /// <param name="requestName"></param>
        public EbayTradingRequest(String requestName)
            : base(requestName, "urn:ebay:apis:eBLBaseComponents")
        {
        }

        /// <summary>
        /// The eBay service API url to use
        /// </summary>
        /// <returns></returns>
        internal override String ApiUrl()
        {
            return EbaySettings.Instance.TradingServiceUrl;
        }

        /// <summary>
        /// Add required HTTP headers if not already present, e.g.API compatibility level, etc.
        /// </summary>
        /// <param name="urlRequest"></param>
        internal override void ConfigureURLRequestHeaders(HttpWebRequest urlRequest)
        {
            base.ConfigureURLRequestHeaders(urlRequest);

            // Trading service flavors should use these these settings
            EbaySettings settings = EbaySettings.Instance;
            SetRequestHeaderValue(urlRequest, "X-EBAY-API-CALL-NAME", this.verb);
            SetRequestHeaderValue(urlRequest, "X-EBAY-API-COMPATIBILITY-LEVEL", settings.TradingServiceVersion);
            // The site id goes out as its numeric enum value.
            SetRequestHeaderValue(urlRequest, "X-EBAY-API-SITEID", String.Format("{0}", (int)settings.CurrentSiteId));

            // Kept logic here so as NOT to spread the IAF token. Don't spread the DevID, AppID, or CertID

            if (String.IsNullOrEmpty(settings.UserAuthTokenIaf) == false)  // use iaf type headers
            {
                SetRequestHeaderValue(urlRequest, "X-EBAY-API-IAF-TOKEN", settings.UserAuthTokenIaf);
            }
            else // use legacy type headers
            {
                SetRequestHeaderValue(urlRequest, "X-EBAY-API-DEV-NAME", settings.DevId);
                SetRequestHeaderValue(urlRequest, "X-EBAY-API-APP-NAME", settings.AppId);
                SetRequestHeaderValue(urlRequest, "X-EBAY-API-CERT-NAME", settings.CertId);
            }
        }

        /// <summary>
        /// Build the outbound request contents
        /// </summary>
        internal override void BuildRequest()
        {
            base.BuildRequest();
            // OutputSelector support added in Base Trading Flavor
            if (String.IsNullOrEmpty(this.OutputSelector) == false)
            {
                // OutputSelector and ErrorLanguage are sent only when non-empty and follow
                // whatever the base body holds.
                this.AddNodeToXmlBodyRootNode("OutputSelector", this.OutputSelector);
            }

            // ErrorLanguage support added  in Base Trading Flavor
            // http://developer.ebay.com/DevZone/XML/docs/Reference/ebay/Details/ErrorLanguageCodeType.html
            String errorLanguage = EbaySettings.Instance.ChosenSiteErrorLanguage;
            if (!String.IsNullOrEmpty(errorLanguage))
            {
                this.AddNodeToXmlBodyRootNode("ErrorLanguage", errorLanguage);
            }
        }

        /// <summary>
        /// Returns null when there is no source or no name/value pairs, so callers must check
        /// before adding the result.
        /// </summary>
        protected static XElement VariationSpecificsToNode(Variation source, XNamespace nameSpace)
        {
            if (null != source)
            {
                XElement variationSpecificsNode = new XElement(nameSpace + "VariationSpecifics");
                if (null != variationSpecificsNode)
                {
                    NameValuesList nameValues = source.VariationSpecifics;
                    foreach (NameValues item in nameValues)
                    {
                        XElement nameValue = new XElement(nameSpace + "NameValueList");
                        XElement name = new XElement(nameSpace + "Name", item.Name);
                        nameValue.Add(name);
                        // Each name keeps all of its values as repeated Value elements under one
                        // NameValueList.
                        foreach (String value in item.Values)
                        {
                            XElement valueNo = new XElement(nameSpace + "Value", value);
                            nameValue.Add(valueNo);
                        }
                        variationSpecificsNode.Add(nameValue);
                    }
                    if (variationSpecificsNode.HasElements)
                    {
                        return variationSpecificsNode;
                    }
                }
            }

            return null;
        }
    }
}
