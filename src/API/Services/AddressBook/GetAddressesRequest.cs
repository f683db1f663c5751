/*
 * Builds the getAddresses call, whose SOAP body holds one getAddressesRequest element that asks
 * only for Shipping addresses; GetAddressesResponse parses the reply.
 */
using System;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.AddressBook
{
	/// <summary>
	/// Represents the API interface: http://developer.ebay.com/DevZone/SOA/Reference/AddressBookService/getAddresses.html
	/// </summary>
	public class GetAddressesRequest : EbayAddressBookRequest
    {
		public GetAddressesRequest() {
			soaOperationName = "getAddresses";
			ResponseClass = typeof(GetAddressesResponse);
        }

		internal override void BuildRequest() {
			// The base call builds the SOAP envelope; the request element is appended to its body
			// node afterwards.
			base.BuildRequest();

			String serviceNamespace = _serviceNS.ToString();
			XElement getAddressesRequest = new XElement(XName.Get("getAddressesRequest", serviceNamespace));
			XElement addressTypeNode = new XElement(XName.Get("addressType", serviceNamespace), "Shipping");
			getAddressesRequest.Add(addressTypeNode);
			_soapBodyNode.Add(getAddressesRequest);
		}
	}
}
