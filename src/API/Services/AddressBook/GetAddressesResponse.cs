/*
 * Parses a getAddresses reply. Only on a Success or Warning ack, it walks each userAddress element
 * under the content node and turns every one into an Address in UserAdresses. Separately, the
 * address whose status is DEFAULT supplies Country and PostalCode. Any address that is DEFAULT
 * sets these, so with several DEFAULT entries the last one wins.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Cart;
namespace eBay.Common.eBay.API.Services.AddressBook
{
	public class GetAddressesResponse : EbayAddressBookResponse
    {
        /// <summary>
        /// Null when no DEFAULT address with an addressFields element came back; "UK" is stored as
        /// "GB".
        /// </summary>
        public string Country { get; set; }

        public string PostalCode { get; set; }

        /// <summary>
        /// Stays null, not empty, when the call failed or returned no userAddress elements.
        /// </summary>
        public List<Address> UserAdresses { get; set; }

		internal override void SetupFromResponse() {
			base.SetupFromResponse();

			// Ack was read by the base SetupFromResponse, so that call must run first.
			if (IsSuccessOrWarning()) {
				String nameSpace = serviceNS.ToString();
				IEnumerable<XElement> userAddressNodes = contentNode.Elements(XName.Get("userAddress", nameSpace));
				if (userAddressNodes != null) {
					foreach (XElement userAddressNode in userAddressNodes) {
                        string addressStatus = userAddressNode.GetChildString(serviceNS, "addressStatus", null);
                        if (addressStatus == "DEFAULT")
                        {
                            var addressFields = userAddressNode.Element(XName.Get("addressFields", nameSpace));
                            if (addressFields != null)
                            {
                                string country = addressFields.GetChildString(serviceNS, "country", null);
                                // Only the exact value "UK" is rewritten; "US" or any other code
                                // passes through unchanged.
                                if (country == "UK")
                                    Country = "GB";
                                else
                                    Country = country;
                                PostalCode = addressFields.GetChildString(serviceNS, "postalCode", null);
                            }
                        }

                        if(UserAdresses == null) {
                            UserAdresses = new List<Address>();
                        }

                        // Every address is listed whatever its status, DEFAULT or not.
                        UserAdresses.Add(GetAddressesResponse.UserAddressFromNode(userAddressNode, nameSpace));
						
					}
				}
			}
		}

        /// <summary>
        /// Public and static so any addresses node can be converted; missing addressId or
        /// addressStatus elements leave those fields unset.
        /// </summary>
        public static Address UserAddressFromNode(XElement userAddressNode, string nameSpace)
        {
            Address userAddress = new Address();
            var addressIdNode = userAddressNode.Element(XName.Get("addressId", nameSpace));
            if (addressIdNode != null)
            {
                userAddress.AddressId = addressIdNode.Value;
            }

            var addressStatusNode = userAddressNode.Element(XName.Get("addressStatus", nameSpace));
            if (addressStatusNode != null)
            {
                userAddress.AddressStatus = addressStatusNode.Value;
            }

            var addressFieldsNode = userAddressNode.Element(XName.Get("addressFields", nameSpace));
            // Each missing child element yields the null default for that field.
            userAddress.Name = addressFieldsNode.GetChildString(XName.Get("name", nameSpace), null);
            userAddress.Street1 = addressFieldsNode.GetChildString(XName.Get("street1", nameSpace), null);
            userAddress.Street2 = addressFieldsNode.GetChildString(XName.Get("street2", nameSpace), null);
            userAddress.City = addressFieldsNode.GetChildString(XName.Get("city", nameSpace), null);
            userAddress.StateOrProvince = addressFieldsNode.GetChildString(XName.Get("stateOrProvince", nameSpace), null);
            userAddress.Country = addressFieldsNode.GetChildString(XName.Get("country", nameSpace), null);
            userAddress.PostalCode = addressFieldsNode.GetChildString(XName.Get("postalCode", nameSpace), null);

            return userAddress;
        }


		
    }
} 
