/*
 * Parses address book service replies: error nodes go through the flavor-1 parser, and error codes
 * are reported with an AD prefix.
 */
using System;
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;

namespace eBay.Common.eBay.API.Services.AddressBook
{
	public class EbayAddressBookResponse : EbaySoaResponse
    {
		public EbayAddressBookResponse()
			: base("http://www.ebay.com/marketplace/checkout/v1/services") { }

		internal override ApiError ProcessErrorNode(XElement node) {
			return ProcessErrorNode_Flavor1(node);
		}

		/// <summary>
		/// With a listed error, the result is "AD" plus its code (code 123 gives "AD123"), even
		/// when the HTTP status is not 200; otherwise it falls back to the "SOA"-prefixed
		/// description.
		/// </summary>
		public override String ErrorCodeDescription() {
			if(ApiErrorList != null && FirstApiErrorListEntry != null) {
                return String.Format("AD{0}", FirstApiErrorListEntry.ErrorCode);
			} 
			return base.ErrorCodeDescription();
        }
    }
}
