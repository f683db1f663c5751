/*
 * Describes one shipping service offered for a listing: its type, costs, delivery time,
 * destinations and insurance. It derives a total cost for a quantity and a display string for the
 * cost. Freight is detected either from the type or from a service name starting with "Freight".
 */
using System;
using eBay.Common.eBay.Resources;

namespace eBay.Common.eBay.API.Models
{
    public class ShippingServiceOption
    {
    #region Shipping type information

        public ShippingTypes ShippingType { set; get; }
        public bool InternationalService { set; get; }
        public bool ExpeditedService { set; get; }

    #endregion

    #region Shipping Cost data

        public string ShippingServiceName { set; get; }
        public AmountType ShippingServiceCost { set; get; }
        public AmountType ShippingServiceAdditionalCost { set; get; }
        public AmountType ShippingSurcharge { set; get; }
        public int ShippingServicePriority { set; get; }

    #endregion

    #region Shipping Time data

        public int ShippingTimeMin { set; get; }
        public int ShippingTimeMax { set; get; }

    #endregion

    #region Ships To data

        public ShippingLocationSet ShipsTo { set; get; }

    #endregion

    #region Insurance data

        public AmountType InsuranceCost { get; set; }

        public InsuranceOptionType InsuranceOption { get; set; }

    #endregion

        /// <summary>
        /// The item quantity that ShippingServiceCost was quoted for; GetCostForItemQuantity scales
        /// from it.
        /// </summary>
        public int QuantityCostsCalculatedFor { set; get; }
        public bool IsFreight
        {
            get
            {
                if (this.ShippingType == ShippingTypes.Freight)
                    return true;

                if (!string.IsNullOrEmpty(ShippingServiceName))
                {
                    // The name prefix is compared ignoring case, so "freight ltl" also counts.
                    if(ShippingServiceName.StartsWith("Freight", StringComparison.OrdinalIgnoreCase))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// The stored cost is returned only when quantity equals QuantityCostsCalculatedFor. It is
        /// scaled only when the stored cost is for one item and more than one is asked for. Any
        /// other pair, such as stored for 2 and asked for 3, or asked for 0, returns null.
        /// </summary>
        public AmountType GetCostForItemQuantity(int quantity)
        {
            AmountType returnAmount = null;

            if (this.QuantityCostsCalculatedFor == quantity)
            {
                returnAmount = this.ShippingServiceCost;
            }
            else
            {
                if(quantity > 1 && QuantityCostsCalculatedFor == 1)
                {
                    // Calculate shipping

                    AmountType totalAmount = null;

                    // With an additional cost, the total for n items is the base cost plus
                    // (n - 1) × additional. For base 5, additional 2 and quantity 3, that is
                    // 5 + 2×2 = 9.
                    if (AmountType.HasNonZeroValue(this.ShippingServiceAdditionalCost))
                        totalAmount = AmountType.MultiplyBy(this.ShippingServiceAdditionalCost, quantity - 1);

                    if (totalAmount != null)
                    {
                        returnAmount = totalAmount + this.ShippingServiceCost;
                    }
                    else
                    {
                        // With no non-zero additional cost, each item costs the base cost.
                        totalAmount = AmountType.MultiplyBy(this.ShippingServiceCost, quantity - 1);
                        // For base 5, no additional cost and quantity 3, this is 5×2 + 5 = 15.
                        returnAmount = totalAmount + this.ShippingServiceCost;
                    }
                }
            }

            return returnAmount;
        }

        public string CostFormatted
        {
            get
            {
                // A zero or missing cost falls through, so a freight service reads as calculated
                // and any other service reads as free.
                if (AmountType.HasNonZeroValue(this.ShippingServiceCost))
                    return this.ShippingServiceCost.FormattedLong;

                if (this.IsFreight)
                {
                    return CommonStrings.ShippingTypeCalculated;
                }

                return CommonStrings.ShippingTypeFree;
            }
        }
    }
}
