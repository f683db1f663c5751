/*
 * Copies data from a GetItem reply onto an EbayItem the caller already holds, and exposes the ID
 * of the first returned variation. UpdateItemProperties reads the Item element section by section:
 * payment, listing, selling and bidding details, shipping, best offer and seller, then business
 * seller details. Most reads pass the item's current value as the fallback, so a child the reply
 * leaves out keeps what the item had, while a few fields are reset or overwritten outright. The
 * shipping decision also depends on the user's country, read from the shared EbaySettings
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Shopping;


namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetItemResponse : EbayTradingResponse
    {

        #region Methods

        public void UpdateItemProperties(ref EbayItem item)
        {
            // Nothing is touched unless the base reports the content ready, so calling this before
            // the reply is parsed leaves the item as it was.
            if (IsContentReady())
            {
                XElement item_item = contentNode.Element(serviceNS + "Item");
                if (item_item != null)
                {
                    XElement item_item_paymentDetails = item_item.Element(serviceNS + "PaymentDetails");
                    if (item_item_paymentDetails != null)
                    {
                        // HoursToDeposit is nullable, so the fallback passed is the current value,
                        // or 0 when it is null.
                        item.HoursToDeposit = item_item_paymentDetails.GetChildInteger(serviceNS + "HoursToDeposit", item.HoursToDeposit.GetValueOrDefault());
                    }

                    XElement item_item_listingDetails = item_item.Element(serviceNS + "ListingDetails");
                    if (item_item_listingDetails != null)
                    {
                        item.MinimumBestOfferPrice = item_item_listingDetails.GetChildDouble(serviceNS + "MinimumBestOfferPrice", item.MinimumBestOfferPrice);
                        item.BestOfferAutoAcceptPrice = item_item_listingDetails.GetChildDouble(serviceNS + "BestOfferAutoAcceptPrice", item.BestOfferAutoAcceptPrice);
                    }

                    XElement item_item_postalCode = item_item.Element(serviceNS + "PostalCode");
                    if (item_item_postalCode != null)
                    {
                        item.PostalCode = item_item_postalCode.Value;
                    }

                    // ItemObj->SellingStatus?
                    XElement item_item_sellingStatus = item_item.Element(serviceNS + "SellingStatus");
                    if (item_item_sellingStatus != null)
                    {
                        // Both amounts fall back to the item's current amounts when their elements
                        // are missing.
                        item.BidIncrement = ModelBuilder.ToAmountType(item_item_sellingStatus.Element(serviceNS + "BidIncrement"), item.BidIncrement);
                        item.MinimumToBid = ModelBuilder.ToAmountType(item_item_sellingStatus.Element(serviceNS + "MinimumToBid"), item.MinimumToBid);
                        XElement item_item_sellingStatus_highBidder = item_item_sellingStatus.Element(serviceNS + "HighBidder");
                        // The high bidder is replaced only when the HighBidder element has a
                        // UserID child. The user is then built from the whole HighBidder element,
                        // with the current HighBidder as the fallback.
                        if (item_item_sellingStatus_highBidder != null)
                        {
                            XElement item_item_sellingStatus_highBidder_userID = item_item_sellingStatus_highBidder.Element(serviceNS + "UserID");
                            if (item_item_sellingStatus_highBidder_userID != null)
                            {
                                item.HighBidder = ModelBuilder.ToEbayUser(item_item_sellingStatus_highBidder, item.HighBidder);
                            }
                        }
                    }

                    // ItemObj->SellingStatus->MaxBid (for place bid)
                    XElement item_item_biddingDetails = item_item.Element(serviceNS + "BiddingDetails");
                    if (item_item_biddingDetails != null)
                    {
                        item.MaxBid = ModelBuilder.ToAmountType(item_item_biddingDetails.Element(serviceNS + "MaxBid"), item.MaxBid);
                    }

                    // A buyer-responsible item skips ShipToLocations, so its previous
                    // ShipToLocations value is kept.
                    item.IsBuyerResponsibleForShipping = item_item.GetChildBool(serviceNS + "BuyerResponsibleForShipping", item.IsBuyerResponsibleForShipping);
                    // ShippingLocationSet preprocessing
                    if (!item.IsBuyerResponsibleForShipping)
                    {
                        string[] locs = item_item.GetChildrenStringArray(serviceNS, "ShipToLocations", null);
                        if (locs != null)
                        {
                            item.ShipToLocations = ShippingLocationSet.InitWithLocationArray(locs);
                        }
                    }

                    // WatchCount only appears when the request asked for it, and the current count
                    // is kept otherwise.
                    item.WatchCount = item_item.GetChildInteger(serviceNS + "WatchCount", item.WatchCount);

                    // ItemObj->SellingStatus->HitCount (for GetViewItem)
                    item.ViewCount = item_item.GetChildInteger(serviceNS + "HitCount", item.ViewCount);

                    // ShippingCost preprocessing
                    XElement item_item_shippingDetails = item_item.Element(serviceNS + "ShippingDetails");
                    // HasShipping is assumed true here and can drop to false in two places below.
                    // When ShippingDetails is absent, HasShipping and every shipping field keep
                    // their earlier values.
                    if (item_item_shippingDetails != null)
                    {
                        // assume the item has shipping
                        item.HasShipping = true;

                        item.ThirdPartyCheckout = item_item_shippingDetails.GetChildBool(serviceNS + "ThirdPartyCheckout", item.ThirdPartyCheckout);
                        // Check for items not locatable at our location
                        string[] locs = item_item_shippingDetails.GetChildrenStringArray(serviceNS, "ExcludeShipToLocation", null);
                        if (locs != null)
                        {
                            item.ExcludeShipToLocations = ShippingLocationSet.InitWithLocationArray(locs);
                            // The user's country comes from shared settings, so the same reply can
                            // yield different HasShipping values for different users.
                            string country = EbaySettings.Instance.UserLocation.Country;
                            if (!string.IsNullOrEmpty(country))
                            {
                                // Now look at the locations to see if we are excluded
                                foreach (string loc in locs)
                                {
                                    // The comparison is exact and case-sensitive. Example: country
                                    // "US" with excluded locations ["CA", "US"] sets HasShipping
                                    // to false at the second entry, and everything under the
                                    // HasShipping check below is skipped.
                                    if (country.Equals(loc))
                                    {
                                        item.HasShipping = false;
                                        break;
                                    }
                                }
                            }
                        }
                        if (item.HasShipping)
                        {
                            // Parse
                            item.ShippingType = EnumMapper.ToShippingType(item_item_shippingDetails.GetChildString(serviceNS + "ShippingType", null), item.ShippingType);

                            XElement shipDetails = item_item_shippingDetails.Element(serviceNS + "CalculatedShippingDiscount");
                            if (shipDetails != null)
                            {
                                // The calculated and flat discount flags count as present only
                                // when their element has child elements. The two promotional flags
                                // below need the text exactly "true". All four are only ever set
                                // to true here, never cleared.
                                if (shipDetails.HasElements == true)
                                    item.HasCalculatedShippingDiscount = true;
                            }

                            shipDetails = item_item_shippingDetails.Element(serviceNS + "FlatShippingDiscount");
                            if (shipDetails != null)
                            {
                                if (shipDetails.HasElements == true)
                                    item.HasFlatShippingDiscount = true;
                            }

                            shipDetails = item_item_shippingDetails.Element(serviceNS + "PromotionalShippingDiscount");
                            if (shipDetails != null)
                            {
                                if (shipDetails.Value == "true")
                                    item.HasPromotionalShippingDiscount = true;
                            }

                            shipDetails = item_item_shippingDetails.Element(serviceNS + "InternationalPromotionalShippingDiscount");
                            if (shipDetails != null)
                            {
                                if (shipDetails.Value == "true")
                                    item.HasInternationalPromotionalShippingDiscount = true;
                            }

                            XElement item_item_shippingDetails_shippingServiceOptions = item_item_shippingDetails.Element(serviceNS + "ShippingServiceOptions");
                            // Without ShippingServiceOptions the item is marked as having no
                            // shipping, and cost, service and tax table keep their earlier values.
                            if (item_item_shippingDetails_shippingServiceOptions != null)
                            {
                                item.ShippingCost = ModelBuilder.ToAmountType(item_item_shippingDetails_shippingServiceOptions.Element(serviceNS + "ShippingServiceCost"), item.ShippingCost);
                                // Unlike the cost, the fallback given for the service name is null
                                // rather than the item's current name.
                                item.ShippingService = item_item_shippingDetails_shippingServiceOptions.GetChildString(serviceNS + "ShippingService",null);

                                // The tax table sits under ShippingDetails but is read only when
                                // ShippingServiceOptions exists.
                                XElement item_item_shippingDetails_taxTable = item_item_shippingDetails.Element(serviceNS + "TaxTable");
                                if (item_item_shippingDetails_taxTable != null)
                                {
                                    var item_item_shippingDetails_taxTables = new List<ItemTax>();
                                    IEnumerable<XElement> taxTables = item_item_shippingDetails_taxTable.Elements(serviceNS + "TaxJurisdiction");
                                    if (taxTables != null)
                                    {
                                        foreach (XElement taxtable in taxTables)
                                        {
                                            string jurisdictionID = taxtable.GetChildString(serviceNS + "JurisdictionID");
                                            string salesTaxPercent = taxtable.GetChildString(serviceNS + "SalesTaxPercent");
                                            // Jurisdictions missing an ID or a percentage are
                                            // dropped. A kept percentage gets a percent sign
                                            // appended, so "8.25" is stored as "8.25%".
                                            if (!String.IsNullOrEmpty(jurisdictionID) && !String.IsNullOrEmpty(salesTaxPercent))
                                            {
                                                bool shippingIncludedInTax = taxtable.GetChildBool(serviceNS + "ShippingIncludedInTax");
                                                item_item_shippingDetails_taxTables.Add(new ItemTax
                                                    {
                                                        JurisdictionID = jurisdictionID,
                                                        SalesTaxPercent = salesTaxPercent + "%",
                                                        ShippingIncludedInTax = shippingIncludedInTax
                                                    });
                                            }
                                        }
                                    }
                                    // TaxTable is replaced only when at least one jurisdiction
                                    // survived, so an empty or fully filtered table keeps the
                                    // previous list.
                                    if (item_item_shippingDetails_taxTables.Count > 0)
                                    {
                                        item.TaxTable = item_item_shippingDetails_taxTables;
                                    }
                                }
                                item.HasShipping = true;
                            }
                            else
                            {
                                item.HasShipping = false;
                            }
                        }
                    }

                    // NEW FOR API changes of ~28 June 2011
                    XElement item_item_best_offer = item_item.Element(serviceNS + "BestOfferDetails");
                    // BestOfferCount defaults to 0 when the count child is missing. Without
                    // BestOfferDetails at all, the count is reset to 0 in the else branch, while
                    // CurrentBestOffer and BestOfferEnabled keep their values.
                    if (item_item_best_offer != null)
                    {
                        BestOffer item_item_bestOffer = new BestOffer();
                        bool haveBestOffer = false;

                        // Best offer count
                        item.BestOfferCount = item_item_best_offer.GetChildInteger(serviceNS + "BestOfferCount", 0);

                        // Current best offer
                        XElement currentBestOfferNode = item_item_best_offer.Element(serviceNS + "BestOffer");
                        // The price is read from the BestOffer element itself as an amount, not
                        // from a child of it.
                        item_item_bestOffer.Price = ModelBuilder.ToAmountType(currentBestOfferNode,item_item_bestOffer.Price);

                        item_item_bestOffer.ConvertedPrice = ModelBuilder.ToAmountType(item_item_best_offer.Element(serviceNS + "ConvertedBestOffer"), item_item_bestOffer.ConvertedPrice);
                        string status = item_item_best_offer.GetChildString(serviceNS + "BestOfferStatus");
                        if (!string.IsNullOrEmpty(status))
                        {
                            try
                            {
                                item_item_bestOffer.Status = (BestOfferStatusType)Enum.Parse(typeof(BestOfferStatusType), status, true);
                            }
                            catch
                            {
                                item_item_bestOffer.Status = BestOfferStatusType.None;
                            }
                            // Only a non-empty status marks the offer as present. A price without
                            // a status never replaces CurrentBestOffer.
                            haveBestOffer = true;
                        }
                        XElement currentBestOfferEnabled = item_item_best_offer.Element(serviceNS + "BestOfferEnabled");
                        if (currentBestOfferEnabled != null)
                        {
                            // Only the exact text "true" enables best offers; "True" or "1" would
                            // store false.
                            item.BestOfferEnabled = currentBestOfferEnabled.Value == "true";
                        }
                        if (haveBestOffer)
                        {
                            item.CurrentBestOffer = item_item_bestOffer;
                        }
                    }
                    else
                    {
                        // Clear out since we don't see any signs of a best offer
                        // should there be any here?  Can we be sure there are no bids?
                        item.BestOfferCount = 0;
                    }

                    XElement item_seller = item_item.Element(serviceNS + "Seller");
                    if (item_seller != null)
                    {
                        item.Seller = ModelBuilder.ToEbayUser(item_seller);
                        // An absent VATStatus is passed as null to the mapper.
                        item.VatStatus = EnumMapper.ToVATStatusCodeType(item_seller.GetChildString(serviceNS + "VATStatus", null));

                        XElement sellerInfo = item_seller.Element(serviceNS + "SellerInfo");
                        if (sellerInfo != null)
                        {
                            IEnumerable<XElement> processConsents = sellerInfo.Descendants(serviceNS + "SellereBayPaymentProcessConsent");
                            XElement processConsent = null;
                            // Only the first SellereBayPaymentProcessConsent found anywhere under
                            // SellerInfo is examined.
                            if (processConsents != null)
                            {
                                if (processConsents.Count() > 0)
                                {
                                    processConsent = processConsents.First();
                                    if (processConsent != null)
                                    {
                                        string currItemSite = item_item.GetChildString(serviceNS + "Site");
                                        IEnumerable<XElement> userAgreementInfoSet = processConsent.Elements(serviceNS + "UserAgreementInfo");
                                        foreach (XElement item_userAgreementInfo in userAgreementInfoSet)
                                        {
                                            string agreementItemSite = item_userAgreementInfo.GetChildString(serviceNS + "Site");
                                            string ediStatus = item_userAgreementInfo.GetChildString(serviceNS + "SellereBayPaymentProcessStatus");
                                            // The flag is set when any agreement's Site equals the
                                            // item's Site and its status is
                                            // eBayPaymentProcessEnabled. It is never set back to
                                            // false here, so a true value from an earlier reply
                                            // stays.
                                            if (currItemSite.Equals(agreementItemSite) && ediStatus.Equals("eBayPaymentProcessEnabled"))
                                            {
                                                item.IsPaymentIntermediationRequired = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The vacation note keeps its earlier text when the reply has none.
                    item.SellerVacationNote = item_item.GetChildString(serviceNS + "SellerVacationNote", item.SellerVacationNote);
                }
                // This call sits outside the Item check, so it runs whenever the content is ready,
                // with item_item passed as found.
                item.BusinessSellerDetails = ModelBuilder.ToBusinessSeller(item_item, item.BusinessSellerDetails);
            }
        }


        #endregion

        #region Properties

        /// <summary>
        /// Reads the ID of the first Variation under Item/Variations, and returns null when the
        /// content isn't ready or any level is missing.
        /// </summary>
        public string VariationID
        {
            get
            {
                if (IsContentReady())
                {
                    XElement item_item = contentNode.Element(serviceNS + "Item");
                    if (item_item != null)
                    {
                        XElement variations = item_item.Element(serviceNS + "Variations");
                        if (variations != null)
                        {
                            IEnumerable<XElement> list_variations = variations.Elements(serviceNS + "Variation");
                            if (list_variations != null && list_variations.Count() > 0)
                            {
                                // Only allowed to have one variation back (we asserted IncludeVariations = false)
                                variations = list_variations.First();
                                // Any further variations in the reply are ignored, and the null
                                // fallback applies when this variation has no VariationID.
                                return variations.GetChildString(serviceNS + "VariationID", null);
                            }
                        }
                    }
                }
                return null;
            }
        }
        #endregion
    }
}
