/*
 * Base for requests to the common mobile services: it fixes their XML namespace, takes the request
 * element name from the subclass and reads the endpoint from settings.
 */
#region

using System.Xml.Linq;
using eBay.Common.eBay.API.Services.Base;

#endregion

namespace eBay.Common.eBay.API.Services.CommonMobileApp
{
    public class CommonMobileAppRequest : EbayRequest
    {
        public CommonMobileAppRequest(string requestName)
            : base(requestName, "http://www.ebay.com/marketplace/mobileor/v1/commonservices")
        {
        }

        internal override string ApiUrl()
        {
            return EbaySettings.Instance.CommonMobileAppSvcUrl;
        }
    }
}
