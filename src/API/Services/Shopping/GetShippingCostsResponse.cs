/*
 * Reads a GetShippingCosts reply and applies it to an EbayItem. After the base setup,
 * ProcessResponse turns a shipping rate error inside ShippingDetails into an error Ack carrying
 * the no-shipping code pair, which ReportableApiError then keeps from being reported. UpdateItem
 * copies the cost summary and the domestic and international option lists onto the caller's item,
 * and GetShippingServiceCost reads only the cost. Both re-read contentNode, so they return data
 * only once content is ready.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;
using System;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Shopping
{
    public class GetShippingCostsResponse : EbayShoppingResponse
    {
        #region Error Handling

        /// <summary>
        /// The no-shipping code pair is never reported, whether eBay sent it or ProcessResponse set
        /// it; other errors follow the base rule.
        /// </summary>
        public override bool ReportableApiError()
        {
            // Known Error: 30502.29, Shipping cannot be calculated for this item. Please contact the seller for additional information on shipping options and costs.
            if (ShoppingErrorCodeHi == EbayErrorCodes.kItemHasNoShippingHi && ShoppingErrorCodeLo == EbayErrorCodes.kItemHasNoShippingLo)
                return false;  // This error should be suppressed.

            return base.ReportableApiError();
        }

        #endregion

        #region SetupFromResponse
        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();

            if (IsContentReady())
                ProcessResponse();
        }
        #endregion

        #region ProcessResponse

        internal override void ProcessResponse()
        {
            XElement shippingDetails = contentNode.Element(serviceNS + "ShippingDetails");
            if (shippingDetails != null)
            {
                // If we got a Standard Error for shipping, suppress the "API Error".  It's a false positive.
                string shippingError = shippingDetails.GetChildString(serviceNS + "ShippingRateErrorMessage");
                // An empty message or "No Error" means shipping was rated. Any other text marks
                // the reply with the no-shipping error.
                if (!string.IsNullOrEmpty(shippingError) && !shippingError.Equals("No Error"))
                {
                    Ack = "Error";
                    ShoppingErrorCodeHi = EbayErrorCodes.kItemHasNoShippingHi;
                    ShoppingErrorCodeLo = EbayErrorCodes.kItemHasNoShippingLo;
                }
            }
        }
        #endregion

        #region Update Item
        /// <summary>
        /// Returns true when content is ready and the item was updated; otherwise returns false and
        /// leaves the item untouched.
        /// </summary>
        public bool UpdateItem(ref EbayItem item)
        {
            bool didLoadProperly = false;

            if (IsContentReady())
            {
                didLoadProperly = true;

                // ShippingCostSummary
                XElement shippingCostSummary = contentNode.Element(serviceNS + "ShippingCostSummary");
                if (shippingCostSummary != null)
                {
                    // Each field passes the item's current value as its fallback. The listed cost
                    // becomes ShippingCost, and the plain service cost becomes
                    // ConvertedShippingCost.
                    item.ShippingType = shippingCostSummary.GetChildString(serviceNS + "ShippingType").ToShippingType(item.ShippingType);
                    item.ShippingService = shippingCostSummary.GetChildString(serviceNS + "ShippingServiceName", item.ShippingService);
                    item.ShippingCost = ModelBuilder.ToAmountType(shippingCostSummary.Element(serviceNS + "ListedShippingServiceCost"), item.ShippingCost);
                    item.ConvertedShippingCost = ModelBuilder.ToAmountType(shippingCostSummary.Element(serviceNS + "ShippingServiceCost"), item.ConvertedShippingCost);
                }
                else
                {
                    // Without a summary, the service name and both costs are cleared, while
                    // ShippingType is kept.
                    item.ConvertedShippingCost = null;
                    item.ShippingService = null;
                    item.ShippingCost = null;
                }


                // ShippingDetails
                XElement shippingDetails = contentNode.Element(serviceNS + "ShippingDetails");
                if (shippingDetails != null)
                {
                    // The domestic and international lists are each built with their own insurance
                    // cost and insurance option. Without ShippingDetails, both lists keep their
                    // old values.
                    item.ShippingServiceOptions = ModelBuilder.ToShippingServiceOptionList(shippingDetails.Elements(serviceNS + "ShippingServiceOption"),
                        ModelBuilder.ToAmountType(shippingDetails.Element(serviceNS + "InsuranceCost")),
                        shippingDetails.GetChildString(serviceNS + "InsuranceOption").ToInsuranceOptionType());


                    item.InternationalShippingServiceOptions = ModelBuilder.ToShippingServiceOptionList(shippingDetails.Elements(serviceNS + "InternationalShippingServiceOption"),
                        ModelBuilder.ToAmountType(shippingDetails.Element(serviceNS + "InternationalInsuranceCost")),
                        shippingDetails.GetChildString(serviceNS + "InternationalInsuranceOption").ToInsuranceOptionType());
                }


                // Legacy
                if (item.IsLocalPickup)
                {
                    // For an item flagged as local pickup, the options decide LocalPickup. A
                    // pickup service in first place gives Yes, one in any later place gives No,
                    // and no pickup service leaves the value unchanged. For example, [Standard,
                    // LocalPickup] gives No.
                    var shippingServiceOptions = item.ShippingServiceOptions;
                    if (shippingServiceOptions != null && shippingServiceOptions.Count > 0)
                    {
                        // According to the developer documentation...
                        // " However, this information is not necessarily accurate for all categories, such as Motors, Gift Cards, Tickets, and Real Estate. The LocalPickup field should be ignored for those 4 categories.

                        ShippingServiceOption firstOption;
                        bool firstOptionIsLocalPickup;
                        for (int i = 0; i < shippingServiceOptions.Count; ++i)
                        {
                            firstOption = shippingServiceOptions[i];
                            firstOptionIsLocalPickup = firstOption.ShippingServiceName.ToShippingServiceType() == ShippingServiceTypes.LocalPickup;

                            if (i == 0 && firstOptionIsLocalPickup)
                            {
                                item.LocalPickup = LocalPickup.Yes;
                                break;
                            }

                            if (i > 0 && firstOptionIsLocalPickup)
                            {
                                item.LocalPickup = LocalPickup.No;
                                break;
                            }
                        }
                    }
                }

                // Ignoring...
                // ShippingPackageDetails
                // ShippingTraits
                // ExcludeShipToLocationArray
                // ValidationRules
                // ExpeditedServiceAvailable
                // InternationalExpeditedServiceAvailable
                // ExpressWarehouseEligible
                // LocalNotAvailable
            }

            return didLoadProperly;

        }

        #endregion

        #region Misc
        /// <summary>
        /// Prefers ListedShippingServiceCost and falls back to ShippingServiceCost. Returns null
        /// when content is not ready, the summary is missing, or both costs are missing.
        /// </summary>
        public AmountType GetShippingServiceCost()
        {
            AmountType ret = null;
            if (IsContentReady())
            {
                XElement shippingCostSummary = contentNode.Element(serviceNS + "ShippingCostSummary");
                if (shippingCostSummary != null)
                {
                    XElement cost = shippingCostSummary.Element(serviceNS + "ListedShippingServiceCost");

                    if (cost == null)
                    {
                        cost = shippingCostSummary.Element(serviceNS + "ShippingServiceCost");
                    }

                    if (cost != null)
                    {
                        ret = ModelBuilder.ToAmountType(cost);
                    }
                }
            }
            return ret;
        }


        #endregion
    }
}
