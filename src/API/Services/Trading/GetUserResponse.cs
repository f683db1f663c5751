/*
 * Fills user details from a GetUser reply: the Msuuid response header, the postal code and country
 * of the first RegistrationAddress found anywhere in the content, and whether SellerInfo marks the
 * user as a store owner. Headers are read separately from the body, and the body is parsed only
 * after base setup and only when content is ready.
 */
using System.Linq;
using System.Xml.Linq;

using eBay.Common.eBay.API.Support;
using System.Net;

namespace eBay.Common.eBay.API.Services.Trading
{ 
    public class GetUserResponse : EbayTradingResponse 
    {
        public string PostalCode { get; set; }
        public string Country { get; set; }
        public bool IsStoreOwner { get; set; }
        public string Msuuid { get; set; }

        internal override void ParseHeaders(WebHeaderCollection headers)
        {
            if (headers != null)
            {
                // The WebHeaderCollection indexer returns null for an absent header, so Msuuid is
                // null when the reply lacks it.
                Msuuid = headers["X-Ebay-Api-Msuuid"];
            }
        }

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();

            if (IsContentReady())
            {
                ProcessResponse();
            }
        }

        internal override void ProcessResponse()
        {
            var addressContents = contentNode.Descendants(serviceNS + "RegistrationAddress").Select(
                addressContent => addressContent);
            if (addressContents != null)
            {
                // Only the first address is used; later RegistrationAddress elements are ignored.
                XElement addressContent = addressContents.FirstOrDefault();
                if (addressContent != null)
                {
                    PostalCode = addressContent.GetChildString(serviceNS + "PostalCode");
                    Country = addressContent.GetChildString(serviceNS + "Country");
                } 
            }
            // Determine if this user is the owner of the eBay Store that is associated with the application.
            // Search for SellerInfo.StoreOwner
            XElement userNode = contentNode.Element(XName.Get("User",serviceNS.ToString()));
            // User must be a direct child of the content node, and SellerInfo a direct child of
            // User. If either is missing, IsStoreOwner keeps its previous value (false on a new
            // instance); a missing StoreOwner element gives false through the fallback.
            if (userNode != null)
            {
                XElement sellerInfoNode = userNode.Element(XName.Get("SellerInfo", serviceNS.ToString()));
                if (sellerInfoNode != null)
                {
                    IsStoreOwner = sellerInfoNode.GetChildBool(serviceNS + "StoreOwner", false); 
                }
            }
        }
    }
}
