using System.Collections.Generic;
using System.Xml.Linq;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.DataManagers;

namespace eBay.Common.eBay.API.Services.MyEbayApplication
{
	/* This is a test xml request for reference:
	 <?xml version="1.0" encoding="UTF-8"?>
		<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/">
		   <s:Header>
				<X-EBAY-SOA-SECURITY-TOKEN>SECURITY_TOKEN</X-EBAY-SOA-REQUEST-EBAY-AUTH-TOKEN>
				<X-EBAY-SOA-SERVICE-VERSION>1.0.0</X-EBAY-SOA-SERVICE-VERSION>
				<X-EBAY-SOA-SERVICE-NAME>MyEbayApplicationService</X-EBAY-SOA-SERVICE-NAME>
				<X-EBAY-SOA-OPERATION-NAME>removeFromDidntWinList</X-EBAY-SOA-OPERATION-NAME>
			</s:Header>
			<s:Body>
				<removeFromDidntWinListRequest xmlns="http://www.ebay.com/marketplace/mobile/v1/services">
					<itemID>180898056047</itemID>
					<itemID>280886731078</itemID>
				</removeFromDidntWinListRequest>
			</s:Body>
		</s:Envelope>
	 */
	public class RemoveFromDidntWinListRequest : EbaySoaRequest
	{
		public List<string> IdsToRemoveList { get; set; }

		public RemoveFromDidntWinListRequest()
			: base(XNamespace.Get("http://www.ebay.com/marketplace/mobile/v1/services"))
		{
			// Primary (non-optional) header values
			soaMessageProtocol = "SOAP12"; //always use SOAP protocol 1.2 
			soaServiceName = SoaService.MyEbayApplicationService.ToString(); //this should never change

			// Optional header values
			soaAppIDHeaderName = "X-EBAY-SOA-SECURITY-APPNAME";
			soaResponseDataFormat = "XML"; //Accepted format is XML, SOAP, or NV
			soaOperationName = SoaOperation.removeFromDidntWinList.ToString(); //this may vary depending on the operation you are trying to use.

			if (SignedInUserManager.Instance.IsSignedIn)
			{
				iafTokenRef = EbaySettings.Instance.UserAuthTokenIaf;
				requiresIAFTokenRef = true;
			}

			ResponseClass = typeof(RemoveFromDidntWinListResponse);
		}

		internal override string ApiUrl()
		{
			return EbaySettings.Instance.MyEbayApplicationServiceUrl;
		}

		/// <summary>
		/// Unlike the other requests, this one does not call base.BuildRequest. It sets _rootNode
		/// first, because BuildXmlBodyAsXmlDocument is called right after it.
		/// </summary>
		internal override void BuildRequest()
		{
			string ns = _serviceNS.ToString();
			this._rootNode = new XElement(XName.Get(this.soaOperationName + "Request", ns));
			this.BuildXmlBodyAsXmlDocument();

			// IdsToRemoveList has to be set before building, because a null list throws here. One
			// itemID element is added per entry, in list order, and duplicates are kept.
			foreach (var idToRemove in IdsToRemoveList)
			{
				this._rootNode.Add(this.CreateNode("itemID", idToRemove));
			}
		}
	}
}
