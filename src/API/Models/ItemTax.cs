/*
 * Holds one tax rule: jurisdiction ID, sales tax percent as text, and whether shipping is taxed.
 */
using System;

namespace eBay.Common.eBay.API.Models
{
    public class ItemTax
    {
        public String JurisdictionID { get; set; }

        public String SalesTaxPercent { get; set; }

        public Boolean ShippingIncludedInTax { get; set; }
    }
}
