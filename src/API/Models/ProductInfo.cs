using eBay.Common.eBay.API.Services.Base;

namespace eBay.Common.eBay.API.Models
{
    /// <summary>
    /// A plain data holder with no change notification. ProductSpecifics may be null.
    /// </summary>
    public class ProductInfo
    {
    #region Product Id

        /// <summary>
        /// This value registers the unique identifier of a product in the eBay catalog.
        /// </summary>
        public string ProductId { set; get; }

    #endregion

    #region Product Reference Id

        /// <summary>
        /// This value register's the product of a unique identifier as established by the integrator
        /// (integrator's proprietary value).
        /// </summary>
        public string ProductReferenceId { set; get; }

    #endregion

    #region Product Specifics

        /// <summary>
        /// This collection of NameValues contains the specific values that this product is being registered with.
        /// </summary>
        public NameValuesList ProductSpecifics { set; get; }

    #endregion

    #region Stock Photo Url

        /// <summary>
        /// The URL of a stock photo for the registered product.
        /// </summary>
        public string StockPhotoUrl { set; get; }

    #endregion
    }
}
