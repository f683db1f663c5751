/*
 * Bit flags for listing-type filters; each single member owns one power-of-two bit, so several
 * members can be OR-ed into one value.
 */
using System;
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models.Finding
{
    [Flags]
    public enum FilterListingTypes
    {
        [XmlEnum("None")]
        None = 0,
        [XmlEnum("Auction")]
        Auction = 1,
        [XmlEnum("AuctionWithBIN")]
        AuctionWithBIN = 2,
        [XmlEnum("Classified")]
        Classified = 4,
        [XmlEnum("FixedPrice")]
        FixedPrice = 8,
        [XmlEnum("StoreInventory")]
        StoreInventory = 16,
        [XmlEnum("All")]
        All = 32,
        /// <summary>
        /// 1 | 2 gives 3; AuctionWithBIN is also part of AllBuyNow, so the two composites overlap.
        /// </summary>
        AllAuctions = Auction | AuctionWithBIN,
        /// <summary>
        /// 8 | 2 | 16 gives 26; All (32) is a bit of its own, not the union of the others.
        /// </summary>
        AllBuyNow = FixedPrice | AuctionWithBIN | StoreInventory,
    }
}
