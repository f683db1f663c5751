/*
 * VAT states written to XML by member name; Unknown is 0, so a status that was never set reads as
 * Unknown.
 */
using System.Xml.Serialization;

namespace eBay.Common.eBay.API.Models
{
    public enum VatStatusCodeType
    {
        [XmlEnum("Unknown")]
        Unknown,
        [XmlEnum("NoVATTax")]
        NoVATTax,
        [XmlEnum("VATExempt")]
        VATExempt,
        [XmlEnum("VATTax")]
        VATTax
    }
}
