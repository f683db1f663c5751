/*
 * Lists the states a best offer can be in. Each XmlEnum name matches its member, so XmlSerializer
 * reads and writes exactly these names.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum BestOfferStatusType
    {
        /// <summary>
        /// None is 0, so a field that is never assigned, and default(BestOfferStatusType), both
        /// read as None.
        /// </summary>
        [XmlEnum("None")]
        None,        
        [XmlEnum("Accepted")]
        Accepted,
        [XmlEnum("Active")]
        Active,
        [XmlEnum("AdminEnded")]
        AdminEnded,
        [XmlEnum("Countered")]
        Countered,
        [XmlEnum("Declined")]
        Declined,
        [XmlEnum("Expired")]
        Expired,
        [XmlEnum("Pending")]
        Pending,
        [XmlEnum("Retracted")]
        Retracted
    }
}
