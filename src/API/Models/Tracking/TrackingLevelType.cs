/*
 * Tracking levels; Unspecified is 0 and the default, while None, at 1, is a separate choice that
 * has to be set.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models.Tracking
{
    public enum TrackingLevelType
    {
        [XmlEnum("Unspecified")]
        Unspecified,
        [XmlEnum("None")]
        None,
        [XmlEnum("Required")]
        Required,
        [XmlEnum("All")]
        All
    }
}
