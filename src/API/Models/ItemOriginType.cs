/*
 * Tags the source an item came from: Finding, the MyEbay lists grouped by the comments below, or
 * other origins. Each member serializes under its XmlEnum name.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum ItemOriginType
    {
        /// <summary>
        /// Fixed at 0 so that it is the default; the later members count up implicitly, from
        /// Finding as 1 to PopularItems as 13.
        /// </summary>
        [XmlEnum("NotSpecified")]
        NotSpecified = 0,
        [XmlEnum("Finding")]
        Finding,
        // MyEbay Watching List
        [XmlEnum("Watching")]
        Watching,
        // MyEbay Buying (subcategories)
        [XmlEnum("BuyingBestOffer")]
        BuyingBestOffer,
        [XmlEnum("BuyingActiveBid")]
        BuyingActiveBid,
        [XmlEnum("BuyingWon")]
        BuyingWon,
        [XmlEnum("BuyingLost")]
        BuyingLost,
        // MyEbay Selling (subcategories)
        [XmlEnum("SellingUnsold")]
        SellingUnsold,
        [XmlEnum("SellingActive")]
        SellingActive,
        [XmlEnum("SellingScheduled")]
        SellingScheduled,
        [XmlEnum("SellingSold")]
        SellingSold,
        // Other Origins
        [XmlEnum("Deals")]
        Deals,
        [XmlEnum("Notification")]
        Notification,
        [XmlEnum("PopularItems")]
        PopularItems
    }
}
