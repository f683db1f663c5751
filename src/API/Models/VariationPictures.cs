/*
 * Maps each value of one variation dimension to its picture URLs, stored as a NameValuesList.
 */
using eBay.Common.Shared.Models;

namespace eBay.Common.eBay.API.Models
{
    public class VariationPictures
    {
    #region Property: VariationName

        public string VariationName { set; get; }

    #endregion

    #region Property: VariationValuePictures

        public NameValuesList VariationValuePictures { set; get; }

    #endregion

    #region FindPicture

        public string FindPicture(string variationValue)
        {
            if (this.VariationValuePictures != null)
            {
                // The lookup ignores case, and only the first URL of the first matching entry is
                // returned.
                NameValues vp = this.VariationValuePictures.XGet(variationValue);

                if (vp != null && vp.HasValues)
                    return vp.Values[0];
            }

            return null;
        }

    #endregion
    }
}
