/*
 * Records which side made an offer. Each value is written to XML under its XmlEnum name.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum BestOfferType
    {
        /// <summary>
        /// Zero and therefore the default value.
        /// </summary>
        [XmlEnum("None")]
        None,
        [XmlEnum("BuyerBestOffer")]
        BuyerBestOffer,
        [XmlEnum("BuyerCounterOffer")]
        BuyerCounterOffer,
        [XmlEnum("SellerCounterOffer")]
        SellerCounterOffer
    }
}
