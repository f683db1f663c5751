/*
 * Sends a GetShippingCosts call for one item, with an optional destination country and postal
 * code, a details flag and a quantity. The destination defaults to the user location from
 * EbaySettings. BuildRequest writes each optional node only when it has a value.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;


namespace eBay.Common.eBay.API.Services.Shopping
{
    // http://developer.ebay.com/Devzone/shopping/docs/CallRef/GetShippingCosts.html

    public class GetShippingCostsRequest : EbayShoppingRequest
    {
        #region Properties

        public string ItemID { get; set; }

        // This is optional, assuming EbaySettings.Instance.UserLocation is set correctly
        public EbayLocation DestinationLocation { get; set; }

        // Includes additional information about shipping
        public bool IncludeDetails { get; set; }

        // If buying more than one, specify quantity here
        public int QuantitySold { get; set; }
        #endregion

        #region Init

        /// <summary>
        /// Passing false for useDestinationFromEbaySettings leaves DestinationLocation null, so the
        /// caller can set one or send none.
        /// </summary>
        public GetShippingCostsRequest(string itemID, bool useDestinationFromEbaySettings = true)
            : base("GetShippingCostsRequest")
        {
            // defaults
            verb = "GetShippingCosts";
            ResponseClass = typeof(GetShippingCostsResponse);

            ItemID = itemID;

            if (useDestinationFromEbaySettings)
            {
                DestinationLocation = EbaySettings.Instance.UserLocation.LocationTestedForSearch;
            }
        }
        #endregion

        #region BuildRequest
        internal override void BuildRequest()
        {
            base.BuildRequest();

            // ItemID
            AddNodeToXmlBodyRootNode("ItemID", ItemID);

            // Destination
            if (DestinationLocation != null)
            {
                // Country and postal code are independent, so either can be sent without the
                // other.
                if (!string.IsNullOrEmpty(DestinationLocation.Country))
                {
                    AddNodeToXmlBodyRootNode("DestinationCountryCode", DestinationLocation.Country);
                }

                if (!string.IsNullOrEmpty(DestinationLocation.PostalCode))
                {
                    AddNodeToXmlBodyRootNode("DestinationPostalCode", DestinationLocation.PostalCode);
                }
            }

            // False is expressed by leaving the node out.
            if (IncludeDetails)
                AddNodeToXmlBodyRootNode("IncludeDetails", true);


            // The default 0 and the value 1 are both left out; 3 is sent as "3".
            if (QuantitySold > 1)
            {
                // 5212 Quantity must be a number greater than 0. (You specified 0.)
                AddNodeToXmlBodyRootNode("QuantitySold", QuantitySold.ToString());
            }
        }
        #endregion
    }
}
