/*
 * Maps site codes to fixed numeric ids; every number is explicit, so reordering the members never
 * changes a value.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum EbaySiteId
    {
        /// <summary>
        /// Set to -1 so it cannot collide with a real id; as a result default(EbaySiteId) is US
        /// (0), not Unknown.
        /// </summary>
        [XmlIgnore]
        Unknown = -1,
        US = 0,
        CA = 2,
        UK = 3,
        AU = 15,
        AT = 16,
        BEFR = 23,
        FR = 71,
        DE = 77,
        Motors = 100,
        IT = 101,
        BENL = 123,
        NL = 146,
        ES = 186,
        CH = 193,
        HK = 201,
        IN = 203,
        IE = 205,
        MY = 207,
        CAFR = 210,
        PH = 211,
        PL = 212,
        SG = 216,
        SE = 218
    }
}
