/*
 * Base class for the mobile device notification requests. The constructor sets the SOAP headers
 * and, if a user is signed in at that moment, attaches the IAF token. BuildRequest creates
 * RequestNode and puts it in the SOAP body. The Add helpers then append child elements to
 * RequestNode, so subclasses must call base.BuildRequest before calling them, or the helpers do
 * nothing.
 */
using System;
using System.Xml.Linq;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.DataManagers;
using eBay.Common.eBay.API.Models.MobileDeviceNotification;

namespace eBay.Common.eBay.API.Services.MobileDeviceNotification
{
    public class EbayNotificationRequest : EbaySoaRequest
    {
		/// <summary>
		/// This stays null until BuildRequest runs. Each Add helper checks it before appending.
		/// </summary>
		internal XElement RequestNode { get; set; }

        public String UserId { get; set; }
        public String DeviceToken { get; set; }
        public String ClientId { get; set; }
        public String Description { get; set; }

		public EbayNotificationRequest ()
			: base(XNamespace.Get("http://www.ebay.com/marketplace/mobile/v1/services"))
		{
			// Primary (non-optional) header values
			soaMessageProtocol = "SOAP12"; //always use SOAP protocol 1.2 
			soaServiceName = "MobileDeviceNotificationService"; //this should never change

			// Optional header values
			soaAppIDHeaderName = "X-EBAY-SOA-SECURITY-APPNAME";

			// Sign-in is checked only when the request is constructed. A user who signs in
			// afterwards does not get the token on this instance.
			if (SignedInUserManager.Instance.IsSignedIn)
			{
				iafTokenRef = EbaySettings.Instance.UserAuthTokenIaf;
				requiresIAFTokenRef = true;
			}
		}

		protected void AddUserId()
		{
			if(RequestNode != null)
				RequestNode.Add(this.CreateNode("userid",UserId));
		}

        protected void AddDescription()
        {
            if (RequestNode != null)
                RequestNode.Add(this.CreateNode("description", Description));
        }

        protected void AddDeviceHandle()
		{
			if(RequestNode != null)
			{
				string ns = _serviceNS.ToString();

				XElement deviceHandle = new XElement(XName.Get("deviceHandle", ns));
				deviceHandle.Add(new XElement(XName.Get("deviceToken", ns), DeviceToken));
				// deviceType is always sent as WPNS. deviceToken and clientID come from the
				// properties and may be null.
				deviceHandle.Add(new XElement(XName.Get("deviceType", ns), "WPNS"));
				deviceHandle.Add(new XElement(XName.Get("clientID", ns), ClientId));
				RequestNode.Add(deviceHandle);
			}
		}

		protected void AddLanguage()
		{
			if(RequestNode != null)
			{
				string language = EbaySettings.Instance.ChosenSiteErrorLanguage;
				// An empty ChosenSiteErrorLanguage is skipped. An underscore form such as en_US is
				// sent as en-US.
				if(!string.IsNullOrEmpty(language))
				{
					language = language.Replace("_","-");
					XElement languageNode = CreateNode("language", language);
					RequestNode.Add(languageNode);
				}
			}
		}

		internal override string ApiUrl()
		{
			return EbaySettings.Instance.DeviceNotificationUrl;
		}

		internal override void BuildRequest ()
		{
			base.BuildRequest ();

			string ns = _serviceNS.ToString();
			// The element is named after the operation alone, without a Request suffix, and it is
			// in the service namespace.
			RequestNode = new XElement(XName.Get(soaOperationName, ns));
			_soapBodyNode.Add(RequestNode);
		}
    }
}
