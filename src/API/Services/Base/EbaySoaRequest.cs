using System;
using System.Xml.Linq;
using System.Net;
using eBay.Common.Shared.Logging;

namespace eBay.Common.eBay.API.Services.Base
{
	/// <summary>
	/// Base for SOA service calls sent as an XML SOAP envelope; subclasses set the soa* fields,
	/// which become request headers.
	/// </summary>
	public abstract class EbaySoaRequest : XmlApiRequest
    {
		protected bool requiresIAFTokenRef = false;
		protected bool requiresDevAndCertName = false;

		protected string soaServiceName = String.Empty;
		protected string soaOperationName = String.Empty;
		protected string soaMessageProtocol = String.Empty;
		protected string soaSoapAction = String.Empty;
		protected string soaAppIDHeaderName = String.Empty;

		protected string aatToken = String.Empty;
		protected string iafTokenRef = String.Empty;

		protected string apiVersion = String.Empty;
		protected string soaApiVersion = String.Empty;

		protected string soaResponseDataFormat = String.Empty;

		public EbaySoaRequest(XNamespace serviceNamespace)
			: base(serviceNamespace)
		{
			_hasBeenBuilt = false;
        }

		public void SetIAFToken(string token)
		{
			// A null or empty token turns off the IAF requirement, so the AAT token (if any) is
			// sent in its place.
			requiresIAFTokenRef = !String.IsNullOrEmpty(token);
			iafTokenRef = token;
		}

		#region Preparing for Request

		internal override string HttpContentType() {
			// Ordinal comparison; only the exact string "SOAP12" selects the SOAP 1.2 content
			// type, any other value falls back to text/xml.
			if (String.Compare(soaMessageProtocol, "SOAP12") == 0) {
				return "application/soap+xml; charset=UTF-8";
			}
		
			return "text/xml; charset=UTF-8";
		}

		internal override void ConfigureURLRequestHeaders(HttpWebRequest urlRequest) {
			base.ConfigureURLRequestHeaders(urlRequest);

			// Setup headers
			//
			// Content type depends on the message protocol (SOAP12 or not).
			urlRequest.ContentType = HttpContentType();

			// Setup our eBay Settings.  This is a helper class where we can store sign-in state.
			EbaySettings ebaySettings = EbaySettings.Instance;

			// The IAF token be it application wide, or user specific
			//
			if (requiresIAFTokenRef == true && String.IsNullOrEmpty(iafTokenRef)) {
				LoggingManager.Instance.LogApi(LoggingLevel.Error, this, "Error: needed iaf token, and didn't have one");
			}
			
			// Only one security header is ever sent: the IAF token takes precedence over the AAT
			// token.
			if (requiresIAFTokenRef == true && !String.IsNullOrEmpty(iafTokenRef)) { 
				SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-SECURITY-IAFTOKEN", iafTokenRef);
			} else if (!String.IsNullOrEmpty(aatToken)) { // otherwise send the aat token if we have one
				SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-SECURITY-TOKEN", aatToken);
			}

			// Developer and Certificate Name (notifications need this)
			if (requiresDevAndCertName)
			{
				SetRequestHeaderValue(urlRequest, "X-EBAY-DEVNAME", ebaySettings.DevId);
				SetRequestHeaderValue(urlRequest, "X-EBAY-CERTNAME", ebaySettings.CertId);
			}

			// Application Name (AppID)
			if (!String.IsNullOrEmpty(soaAppIDHeaderName))
			{
                SetRequestHeaderValue(urlRequest, soaAppIDHeaderName, ebaySettings.AppId);
			}
			else
			{
				SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-CONSUMER-ID", ebaySettings.AppId);
            }

			// Global Id
			var site = ebaySettings.CurrentSite;
            // A missing site or GlobalId is logged and the header is left out rather than sent
            // empty.
            if (site == null || String.IsNullOrEmpty(site.GlobalId))
            {
                LoggingManager.Instance.LogApi(LoggingLevel.Error, this, "Error: site should be setup");
            }
            else
            {
                SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-GLOBAL-ID", site.GlobalId);
            }

			// Service name, Operation name, and soap action
			SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-SERVICE-NAME", soaServiceName);
			SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-OPERATION-NAME", soaOperationName);
			SetRequestHeaderValue(urlRequest, "SOAPAction", soaSoapAction);

			// Message protocol
			SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-MESSAGE-PROTOCOL", soaMessageProtocol);

			// API Version
			SetRequestHeaderValue(urlRequest, "X-EBAY-API-VERSION", apiVersion);

			// Response Format
			SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-RESPONSE-DATA-FORMAT", soaResponseDataFormat);

			// Service version, defaults to 1.0.0
			SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-SERVICE-VERSION", soaApiVersion, "1.0.0");

			// Requests are sent as XML
			SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-REQUEST-DATA-FORMAT", "XML" );
		}
		#endregion

		#region Sending and Receiving
		/// <summary>
		/// The SOA body is always a SOAP envelope; subclasses call this first and then add their
		/// payload to the body node.
		/// </summary>
		internal override void BuildRequest() {
			BuildSoapEnvelope();
		}
        #endregion
	}
}
