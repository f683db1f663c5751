/*
 * One variation of a multi-variation listing, with its SKU, ID, title, specifics, image, price and
 * stock. Only VariationID goes through SetProperty; the other properties are plain
 * auto-properties.
 */
using eBay.Common.Shared.Models;

namespace eBay.Common.eBay.API.Models
{
    /// <summary>
    /// Information about a product items variation.
    /// </summary>
    public class Variation : BindableBase
    {
    #region Property: SKU

        public string SKU { set; get; }

    #endregion

    #region Property: VariationID

        private string _variationID;
        public string VariationID
        {
            get { return _variationID; }
            set { SetProperty(ref _variationID, value); }
        }

    #endregion

    #region Property: Variation Title

        public string VariationTitle { set; get; }

    #endregion

    #region Property: Variation Specifics

        public NameValuesList VariationSpecifics { set; get; }

    #endregion

    #region Property: Image Url

        /// <summary>
        /// The url for the small image.
        /// </summary>
        public string ImageUrl { set; get; }

    #endregion

    #region Property: Start Price

        public AmountType StartPrice { set; get; }

    #endregion

    #region Property: Quantity available

        public int QuantityAvailable { set; get; }

    #endregion

        #region Property: SpecificsString
        public string SpecificsString
        {
            get
            {
                // Joins all specific values with a soft limit of 1024 characters. It returns null
                // only when there is no specifics list, and an empty string when the entries have
                // no values.
                if(this.VariationSpecifics != null)
                    return this.VariationSpecifics.XGetValuesString(1024);

                return null;
            }
        }
    #endregion
    }
}
