/*
 * Parses Finding service XML responses. It records the numeric code of the first non-warning
 * error, formats error descriptions with an "F" prefix, and supplies protected helpers that turn
 * child elements, all looked up in serviceNS, into pagination data, item lists and category or
 * condition histograms. FindingErrorCode and _haveSetErrorCode persist across successive
 * PostProcessApiError calls on one instance, so only the first qualifying error sticks. The list
 * helpers return null when their container element is missing, and an empty list when the
 * container is present but has no entries.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Finding;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

#endregion

namespace eBay.Common.eBay.API.Services.Finding
{
    public class EbayFindingResponse : EbaySoaResponse
    {
        /// <summary>
        /// Latches once FindingErrorCode has been taken from a qualifying error, so later errors on
        /// the same response cannot overwrite it.
        /// </summary>
        protected bool _haveSetErrorCode = false;

        /// <summary>
        /// Returns an integer, if assuming eBay error codes represent integers.
        /// Returns 0 if no error has been recorded.
        /// </summary>
        public int FindingErrorCode { get; protected set; }

        /// <summary>
        /// Basic Constructor
        /// </summary>
        public EbayFindingResponse() : base("http://www.ebay.com/marketplace/search/v1/services")
        {
            // Explicitly resets to the field's default, so a fresh instance always starts with no
            // recorded code.
            _haveSetErrorCode = false;
        }

        /// <summary>
        /// Adjust the error code returned from eBay to be what the app expects (enums,
        /// or classifications that spanning different error codes)
        /// </summary>
        internal override ApiError ProcessErrorNode(XElement node)
        {
            // Finding Version 1 Error Syntax
            return ProcessErrorNode_Flavor1(node);
        }

        /// <summary>
        /// Adjust the error code returned from eBay to be what the app expects (enums,
        /// or classifications that spanning different error codes)
        /// </summary>
        public override void PostProcessApiError(ApiError inApiError)
        {
            // The base processing runs for every error, including warnings and errors arriving
            // after the code is latched. Only the Finding-specific step below is gated.
            base.PostProcessApiError(inApiError);

            //
            // Finding Service Specific, set the FindingErrorCode for first, non-warning error
            //
            if (_haveSetErrorCode) return;
            // An error without a severity is skipped without using up the one-time slot, so a
            // later error that has a severity can still set the code.
            if (String.IsNullOrEmpty(inApiError.Severity)) return;
            if (inApiError.IsWarningSeverity) return;

            // Convert.ToInt32 turns a null ErrorCode into 0, which ErrorCodeDescription treats the
            // same as no code. The flag is still set, so no later error replaces it.
            FindingErrorCode = Convert.ToInt32(inApiError.ErrorCode);
            _haveSetErrorCode = true;
        }

        /// <summary>
        /// Prefers the latched numeric code: FindingErrorCode 12 gives "F12". A code of 0 defers to
        /// the base overload with the same "F" prefix.
        /// </summary>
        public override string ErrorCodeDescription()
        {
            if (FindingErrorCode != 0)
            {
                return string.Format("F{0}", FindingErrorCode);
            }

            return ErrorCodeDescription("F");
        }

        /// <summary>
        /// Convert the 'paginationOutput' node into a PagedResults model
        /// </summary>
        protected PagedResults<T> ToPagedResults<T>(XElement rootNode, IList<T> items)
        {
            if (rootNode != null)
            {
                XElement paginationOutputNode = rootNode.Element(serviceNS + "paginationOutput");
                if (paginationOutputNode != null)
                {
                    // Reached only when both the root and its paginationOutput child exist;
                    // otherwise the method returns null. Each of the four counts is read with -1
                    // passed as its default.
                    return new PagedResults<T>
                    {
                        PageNumber = paginationOutputNode.GetChildInteger(serviceNS + "pageNumber", -1),
                        EntriesPerPage = paginationOutputNode.GetChildInteger(serviceNS + "entriesPerPage", -1),
                        TotalPages = paginationOutputNode.GetChildInteger(serviceNS + "totalPages", -1),
                        TotalEntries = paginationOutputNode.GetChildInteger(serviceNS + "totalEntries", -1)
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Convert the 'searchResult' node into a List of FindingItems
        /// </summary>
        protected List<FindingItem> ToFindingItemList(XElement rootNode)
        {
            // Stays null when the root or searchResult is missing, while a searchResult with no
            // item children yields an empty list. ToFindingItem returns null only for a null node,
            // and Elements never yields null, so every item element found becomes an entry.
            List<FindingItem> items = null;
            if (rootNode != null)
            {
                XElement searchResultNode = rootNode.Element(serviceNS + "searchResult");
                if (searchResultNode != null)
                {
                    IEnumerable<XElement> itemNodes = searchResultNode.Elements(serviceNS + "item");
                    items = new List<FindingItem>();
                    foreach (XElement itemNode in itemNodes)
                    {
                        FindingItem item = ToFindingItem(itemNode);
                        if (item != null)
                        {
                            items.Add(item);
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Convert the 'item' node into a FindingItem
        /// </summary>
        protected FindingItem ToFindingItem(XElement rootNode)
        {
            FindingItem item = null;
            if (rootNode != null)
            {
                // Each section element (sellingStatus, listingInfo, shippingInfo, unitPrice) is
                // optional. A missing one skips its whole block, leaving those properties at their
                // FindingItem defaults.
                item = new FindingItem();

                String globalId = rootNode.GetChildString(serviceNS + "globalId");
                item.SiteId = EbaySettings.Instance.SiteIdFromGlobalId(globalId);
                item.Id = rootNode.GetChildString(serviceNS + "itemId");
                item.Title = rootNode.GetChildString(serviceNS + "title");
                item.ThumbPictureUrl = rootNode.GetChildString(serviceNS + "galleryURL");
                item.PictureUrl = rootNode.GetChildString(serviceNS + "pictureURLLarge");
                item.Location = rootNode.GetChildString(serviceNS + "location");
                item.AutoPay = rootNode.GetChildBool(serviceNS + "autoPay", false);

                XElement sellingStatusNode = rootNode.Element(serviceNS + "sellingStatus");
                if (sellingStatusNode != null)
                {
                    item.CurrentPrice = sellingStatusNode.Element(serviceNS + "currentPrice").ToAmountType();
                    item.ConvertedCurrentPrice = sellingStatusNode.Element(serviceNS + "convertedCurrentPrice").ToAmountType();
                    item.BidCount = sellingStatusNode.GetChildInteger(serviceNS + "bidCount", -1);
                    String timeLeftString = sellingStatusNode.GetChildString(serviceNS + "timeLeft");
                    // TimeLeft is parsed from the timeLeft text first, and the sellingState check
                    // below may override it.
                    item.TimeLeft = ParseUtils.ParseTimeLeft(timeLeftString);

                    // If the selling state is available then verify it's active, otherwise
                    // listings may appear expired even when they aren't.
                    String sellingState = sellingStatusNode.GetChildString(serviceNS + "sellingState");
                    // Suppose sellingState is "Ended": TimeLeft is forced to TimeSpan.Zero
                    // whatever timeLeft said. "Active" in any casing, or a missing or empty state,
                    // keeps the parsed value.
                    if (!String.IsNullOrEmpty(sellingState) &&
						 !sellingState.Equals("active", StringComparison.OrdinalIgnoreCase))
                    {
                        item.TimeLeft = TimeSpan.Zero;
                    }
                }

                XElement listingInfoNode = rootNode.Element(serviceNS + "listingInfo");
                if (listingInfoNode != null)
                {
                    item.BuyItNowPrice = listingInfoNode.Element(serviceNS + "buyItNowPrice").ToAmountType();
                    item.ConvertedBuyItNowPrice = listingInfoNode.Element(serviceNS + "convertedBuyItNowPrice").ToAmountType();
                    String listingTypeString = listingInfoNode.GetChildString(serviceNS + "listingType");
                    item.ListingType = listingTypeString.ToListingType();
                    item.ListingStartTime = listingInfoNode.GetChildDateTime(serviceNS + "startTime");
                    item.BuyItNowAvailable = listingInfoNode.GetChildBool(serviceNS + "buyItNowAvailable", false);
                }

                XElement shippingInfoNode = rootNode.Element(serviceNS + "shippingInfo");
                if (shippingInfoNode != null)
                {
                    item.ShippingCost = shippingInfoNode.Element(serviceNS + "shippingServiceCost").ToAmountType();
                    String shippingTypeString = shippingInfoNode.GetChildString(serviceNS + "shippingType");
                    item.ShippingType = shippingTypeString.ToShippingType(ShippingTypes.Unknown);
                    // A shippingType of "FreePickup" both feeds ShippingType, with
                    // ShippingTypes.Unknown passed as the fallback, and sets IsLocalPickup. Other
                    // types leave IsLocalPickup unchanged.
                    if (!String.IsNullOrEmpty(shippingTypeString) &&
						 shippingTypeString.Equals("FreePickup", StringComparison.OrdinalIgnoreCase))
                    {
                        item.IsLocalPickup = true;
                    }
                    string[] shipLocsArray = shippingInfoNode.GetChildrenStringArray(serviceNS, "shipToLocations");
                    // ShipToLocations is assigned only when shipToLocations values came back as an
                    // array; otherwise the property keeps its previous value.
                    if (shipLocsArray != null)
                    {
                        item.ShipToLocations = ShippingLocationSet.InitWithLocationArray(shipLocsArray);
                    }
                }

                XElement unitInfoNode = rootNode.Element(serviceNS + "unitPrice");
                if (unitInfoNode != null)
                {
                    item.UnitType = unitInfoNode.GetChildString(serviceNS + "type");
                    item.UnitQuantity = unitInfoNode.GetChildDouble(serviceNS + "quantity");
                }
            }
            return item;
        }

        /// <summary>
        /// Convert the 'categoryHistogramContainer' node into a List of CategoryHistogram(s)
        /// </summary>
        protected List<CategoryHistogram> ToCategoryHistogramList(XElement rootNode)
        {
            List<CategoryHistogram> items = null;
            if (rootNode != null)
            {
                XElement containerNode = rootNode.Element(serviceNS + "categoryHistogramContainer");
                if (containerNode != null)
                {
                    IEnumerable<XElement> itemNodes = containerNode.Elements(serviceNS + "categoryHistogram");
                    // Follows the same null-versus-empty rule as ToFindingItemList. Top-level
                    // histograms are built at level 0.
                    items = new List<CategoryHistogram>();
                    foreach (XElement itemNode in itemNodes)
                    {
                        CategoryHistogram item = ToCategoryHistogram(itemNode, 0);
                        if (item != null)
                        {
                            items.Add(item);
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Convert the 'categoryHistogram' node into a CategoryHistogram
        /// </summary>
        protected CategoryHistogram ToCategoryHistogram(XElement rootNode, int inLevel)
        {
            CategoryHistogram item = null;
            if (rootNode != null)
            {
                item = new CategoryHistogram();

                item.Id = rootNode.GetChildString(serviceNS + "categoryId");
                item.Name = rootNode.GetChildString(serviceNS + "categoryName");
                item.ItemHitCount = rootNode.GetChildInteger(serviceNS + "count", -1);
                // Level counts nesting depth: a top-level entry is 0, its childCategoryHistogram
                // entries are 1, their children are 2, and so on through the recursion below.
                item.Level = inLevel;
                // child histograms are at deeper levels
                IEnumerable<XElement> childCatNodes = rootNode.Elements(serviceNS + "childCategoryHistogram");
                foreach (XElement childNode in childCatNodes)
                {
                    // Children stays null for a leaf category, because the list is created only
                    // when at least one child element exists.
                    if (item.Children == null)
                        item.Children = new List<CategoryHistogram>();
                    CategoryHistogram child = ToCategoryHistogram(childNode, inLevel + 1);
                    if (child != null)
                        item.Children.Add(child);
                }
            }
            return item;
        }

        /// <summary>
        /// Convert the 'conditionHistogram' node into a List of ConditionHistogram(s)
        /// </summary>
        protected List<ConditionHistogram> ToConditionHistogramList(XElement rootNode)
        {
            List<ConditionHistogram> items = null;

            if (rootNode != null)
            {
                XElement containerNode = rootNode.Element(serviceNS + "conditionHistogramContainer");
                if (containerNode != null)
                {
                    IEnumerable<XElement> itemNodes = containerNode.Elements(serviceNS + "conditionHistogram");
                    items = new List<ConditionHistogram>();
                    foreach (XElement itemNode in itemNodes)
                    {
                        // A histogram entry without a condition child is dropped. Its count is
                        // read from the outer conditionHistogram element, not from condition.
                        XElement conditionNode = itemNode.Element(serviceNS + "condition");
                        if (conditionNode != null)
                        {
                            ConditionHistogram item = new ConditionHistogram();
                            item.Id = conditionNode.GetChildString(serviceNS + "conditionId");
                            item.Name = conditionNode.GetChildString(serviceNS + "conditionDisplayName");
                            item.ItemHitCount = itemNode.GetChildInteger(serviceNS + "count", -1);
                            // Insert(0, ...) reverses document order, so entries A, B, C in the
                            // XML come out as C, B, A.
                            items.Insert(0, item);
                        }
                    }
                }
            }

            return items;
        }

    }
}
