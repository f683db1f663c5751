using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.DataManagers;

namespace eBay.Common.eBay.API.Services.AddressBook
{
	/// <summary>
	/// Base for AddressBookService calls, sent as SOAP 1.2 and retried on recoverable errors.
	/// </summary>
	public class EbayAddressBookRequest : EbaySoaRequest {
		public EbayAddressBookRequest()
			: base("http://www.ebay.com/marketplace/checkout/v1/services") {
			RetryOnRecoverableError = true;
   
			soaMessageProtocol = "SOAP12";
			soaServiceName = "AddressBookService";

            // Is the user signed in? If so, it's user specific, and for that we need the iaf token
            if (SignedInUserManager.Instance.IsSignedIn == true)
            {
                iafTokenRef = EbaySettings.Instance.UserAuthTokenIaf;
                requiresIAFTokenRef = true;
            }
		}

		internal override string ApiUrl() {
			return EbaySettings.Instance.AddressBookServiceUrl;
		}
	}
} 
