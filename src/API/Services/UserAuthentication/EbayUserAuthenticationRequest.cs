/*
 * Base request for the user authentication SOAP service. Its constructor fixes the service
 * namespace, the SOAP 1.2 protocol, the service name and the app-name header.
 */
using System.Xml.Linq;
using eBay.Common.eBay.API.Services.Base;

namespace eBay.Common.eBay.API.Services.UserAuthentication
{
    public class EbayUserAuthenticationRequest : EbaySoaRequest
    {
        public EbayUserAuthenticationRequest() : base("http://www.ebay.com/marketplace/security/v1/services")
        {
            this.soaMessageProtocol = "SOAP12";
            this.soaServiceName = "UserAuthenticationService";
            this.soaAppIDHeaderName = "X-EBAY-SOA-SECURITY-APPNAME";
        }

        /// <summary>
        /// Reads the endpoint from the shared settings on each call.
        /// </summary>
        internal override string ApiUrl()
        {
            return EbaySettings.Instance.UserAuthenticationServiceUrl;
        }
    }
}
