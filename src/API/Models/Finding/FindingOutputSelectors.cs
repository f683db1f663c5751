/*
 * Bit flags that choose which extra result sections to request; the members are consecutive powers
 * of two from 1 to 128, so any mix fits in one int.
 */
using System;
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models.Finding
{
    [Flags]
    public enum FindingOutputSelectors
    {
        /// <summary>
        /// Zero carries no bit, so OR-ing it in changes nothing, and HasFlag(None) is true for
        /// every value.
        /// </summary>
        [XmlEnum("None")]
        None = 0,
        [XmlEnum("AspectHistogram")]
        AspectHistogram = 1,
        [XmlEnum("CategoryHistogram")]
        CategoryHistogram = 2,
        [XmlEnum("ConditionHistogram")]
        ConditionHistogram = 4,
        [XmlEnum("GalleryInfo")]
        GalleryInfo = 8,
        [XmlEnum("PictureURLLarge")]
        PictureURLLarge = 16,
        [XmlEnum("PictureURLSuperSize")]
        PictureURLSuperSize = 32,
        /// <summary>
        /// Example: GalleryInfo | SellerInfo is 8 + 64 = 72.
        /// </summary>
        [XmlEnum("SellerInfo")]
        SellerInfo = 64,
        [XmlEnum("StoreInfo")]
        StoreInfo = 128
    }
}
