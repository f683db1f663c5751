/*
 * Sort orders for search results, serialized under their XmlEnum names; the numbers are implicit
 * and follow declaration order.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models.Finding
{
    public enum SortOrderType
    {
        /// <summary>
        /// None is 0 and the default, and it is distinct from BestMatch (1).
        /// </summary>
        [XmlEnum("None")]
        None,
        /// <summary>
        /// Inserting a member here would shift the numbers of every later member while their XML
        /// text stayed the same, so any stored numeric value would change meaning.
        /// </summary>
        [XmlEnum("BestMatch")]
        BestMatch,
        [XmlEnum("BidCountFewest")]
        BidCountFewest,
        [XmlEnum("BidCountMost")]
        BidCountMost,
        [XmlEnum("CountryAscending")]
        CountryAscending,
        [XmlEnum("CountryDescending")]
        CountryDescending,
        [XmlEnum("CurrentPriceHighest")]
        CurrentPriceHighest,
        [XmlEnum("DistanceNearest")]
        DistanceNearest,
        [XmlEnum("EndTimeSoonest")]
        EndTimeSoonest,
        [XmlEnum("PricePlusShippingHighest")]
        PricePlusShippingHighest,
        [XmlEnum("PricePlusShippingLowest")]
        PricePlusShippingLowest,
        [XmlEnum("StartTimeNewest")]
        StartTimeNewest
    }
}
