/*
 * Translates a FindingParameters object into child elements of a finding-request XML node, all
 * created in the namespace the caller passes. FromFindingParameters appends them in a fixed order:
 * itemFilter elements for the boolean flags, conditions, listing types, distance and prices, then
 * buyerPostalCode, categoryId, descriptionSearch, paginationInput, keywords (or a Seller
 * itemFilter) and sortOrder. BuildItemFilterXElement builds each itemFilter as a name child
 * followed by zero or more value children, and BuildSimpleXElement makes every leaf element.
 * Nothing is removed or replaced, so calling this twice on one node duplicates every element.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Finding;

namespace eBay.Common.eBay.API.Support
{
    /// <summary>
    /// This class builds the XML elements of finding requests.
    /// </summary>
    internal class XmlBuilder
    {
        /// <summary>
        /// Returns without touching the node when the namespace, node or parameters is null; an
        /// empty namespace string yields un-namespaced elements.
        /// </summary>
        internal static void FromFindingParameters(string nameSpace, XElement requestNode, FindingParameters parameters)
        {
            if (requestNode == null || parameters == null || nameSpace == null)
            {
                return;
            }

            // Build an itemFilter node for the BestOfferOnly field
            if (parameters.BestOfferOnly)
            {
                // Boolean flags produce a filter only when set; a false flag adds nothing rather
                // than a "false" value.
                requestNode.Add(BuildItemFilterXElement(nameSpace, "BestOfferOnly", "true"));
            }

            // Build an IitemFilter node for the Condition field
            AddCondition(nameSpace, requestNode, parameters.ConditionIdList);

            // Build an IitemFilter node for the FreeShippingOnly field
            if (parameters.FreeShippingOnly)
            {
                requestNode.Add(BuildItemFilterXElement(nameSpace, "FreeShippingOnly", "true"));
            }

            // Build an IitemFilter node for the HideDuplicateItems field
            if (parameters.HideDuplicateItems)
            {
                requestNode.Add(BuildItemFilterXElement(nameSpace, "HideDuplicateItems", "true"));
            }

            // Called unconditionally, so a ListingType filter is always written, even when no
            // listing type was chosen.
            AddListingTypes(nameSpace, requestNode, parameters.FilterListing);

            // Build an IitemFilter node for the MaxDistance field
            if (parameters.MaxDistance >= 5)
            {
                // Distances below 5 are left out; the "d" format writes the value as a plain
                // decimal integer.
                requestNode.Add(BuildItemFilterXElement(nameSpace, "MaxDistance", string.Format("{0:d}", parameters.MaxDistance)));
            }

            // Each price is written only when it is set to a non-negative amount; MaxPrice is
            // appended before MinPrice.
            AddPriceGeneric(nameSpace, requestNode, "MaxPrice", parameters.MaxPrice);
            AddPriceGeneric(nameSpace, requestNode, "MinPrice", parameters.MinPrice);

            // Build an IitemFilter node for the TopRatedSellerOnly field
            if (parameters.TopRatedSellerOnly && parameters.ValidateTopRatedSeller(parameters.TopRatedSellerOnly))
            {
                // Written only when the flag is set and the matching Validate method on the
                // parameters accepts it; the same applies to ReturnsAcceptedOnly below.
                requestNode.Add(BuildItemFilterXElement(nameSpace, "TopRatedSellerOnly", "true"));
            }

            if (parameters.ReturnsAcceptedOnly && parameters.ValidateReturnsAcceptedOnly(parameters.ReturnsAcceptedOnly))
            {
                requestNode.Add(BuildItemFilterXElement(nameSpace, "ReturnsAcceptedOnly", "true"));
            }

            // Postal code and category id go in as plain elements, not itemFilters, and are
            // skipped when null or empty.
            if (!string.IsNullOrEmpty(parameters.BuyerPostalCode))
            {
                requestNode.Add(BuildSimpleXElement(nameSpace, "buyerPostalCode", parameters.BuyerPostalCode));
            }

            if (!string.IsNullOrEmpty(parameters.CategoryId))
            {
                requestNode.Add(BuildSimpleXElement(nameSpace, "categoryId", parameters.CategoryId));
            }

            // Build an XElement for the DescriptionSearch field.
            if (parameters.DescriptionSearch)
            {
                requestNode.Add(BuildSimpleXElement(nameSpace, "descriptionSearch", "true"));
            }

            // Pagination is always written, with whatever EntriesPerPage and PageNumber hold.
            AddPagination(nameSpace, requestNode, parameters);

            AddKeywords(nameSpace, requestNode, parameters);

            AddSortOrder(nameSpace, requestNode, parameters);
        }

        /// <summary>
        /// Writes either a Seller itemFilter or a keywords element, never both, and nothing when
        /// Keywords is null or empty.
        /// </summary>
        internal static void AddKeywords(string nameSpace, XElement requestNode, FindingParameters parameters)
        {
            if (requestNode == null || parameters == null || string.IsNullOrEmpty(parameters.Keywords))
            {
                return;
            }

            // Look for the seller: prefix, which indicates that the submitted text is actually the seller name.
            if (parameters.Keywords.StartsWith("seller:", StringComparison.CurrentCultureIgnoreCase))
            {
                // The prefix test ignores case, so "Seller:abc" also gives a Seller filter with
                // value "abc"; the text after the colon is kept untrimmed, so "seller: abc" yields
                // " abc".
                string sellerName;
                sellerName = parameters.Keywords.Substring("seller:".Length);
                requestNode.Add(BuildItemFilterXElement(nameSpace, "Seller", sellerName));
            }
            else
            {
                // Substiture a space for the ampersand.
                string substitutedKeywords = parameters.Keywords.Replace("&", " ");
                // For "pots & pans" the element text becomes "pots   pans" with three spaces,
                // since each ampersand becomes one space and the spaces beside it stay.
                requestNode.Add(BuildSimpleXElement(nameSpace, "keywords", substitutedKeywords));
            }
        }

        internal static void AddPagination(string nameSpace, XElement requestNode, FindingParameters parameters)
        {
            if (requestNode == null || parameters == null)
            {
                return;
            }

            // The two counts are nested under one paginationInput element, with entriesPerPage
            // first.
            XElement pagination = new XElement(XName.Get("paginationInput", nameSpace));
            pagination.Add(BuildSimpleXElement(nameSpace, "entriesPerPage", string.Format("{0:d}", parameters.EntriesPerPage)));
            pagination.Add(BuildSimpleXElement(nameSpace, "pageNumber", string.Format("{0:d}", parameters.PageNumber)));
            requestNode.Add(pagination);
        }

        /// <summary>
        /// Writes one sortOrder element holding the enum member's name, or nothing when SortOrder
        /// is None or ValidateSortOrder rejects it.
        /// </summary>
        internal static void AddSortOrder(string nameSpace, XElement requestNode, FindingParameters parameters)
        {
            if (requestNode == null || parameters == null || parameters.SortOrder == SortOrderType.None)
            {
                return;
            }

            bool validSortOrder = parameters.ValidateSortOrder(parameters.SortOrder);
            string SortOrderElementName = "sortOrder";
            if (validSortOrder)
            {
                switch (parameters.SortOrder)
                {
                    case SortOrderType.BestMatch:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.BestMatch.ToString()));
                        break;
                    case SortOrderType.BidCountFewest:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.BidCountFewest.ToString()));
                        break;
                    case SortOrderType.BidCountMost:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.BidCountMost.ToString()));
                        break;
                    case SortOrderType.CountryAscending:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.CountryAscending.ToString()));
                        break;
                    case SortOrderType.CountryDescending:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.CountryDescending.ToString()));
                        break;
                    case SortOrderType.CurrentPriceHighest:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.CurrentPriceHighest.ToString()));
                        break;
                    case SortOrderType.DistanceNearest:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.DistanceNearest.ToString()));
                        break;
                    case SortOrderType.EndTimeSoonest:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.EndTimeSoonest.ToString()));
                        break;
                    case SortOrderType.PricePlusShippingHighest:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.PricePlusShippingHighest.ToString()));
                        break;
                    case SortOrderType.PricePlusShippingLowest:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.PricePlusShippingLowest.ToString()));
                        break;
                    case SortOrderType.StartTimeNewest:
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.StartTimeNewest.ToString()));
                        break;
                    default:
                        // Any member not listed above is sent as BestMatch rather than under its
                        // own name.
                        requestNode.Add(BuildSimpleXElement(nameSpace, SortOrderElementName, SortOrderType.BestMatch.ToString()));
                        break;
                }
            }
        }

        /// <summary>
        /// Treats FilterListingTypes as bit flags: All or None produce a single ListingType filter
        /// with value "All"; otherwise one value child is added for each flag whose bits are all
        /// set, in the fixed order Auction, AuctionWithBIN, Classified, FixedPrice, StoreInventory.
        /// </summary>
        internal static void AddListingTypes(string nameSpace, XElement requestNode, FilterListingTypes filter)
        {
            if (requestNode == null)
            {
                return;
            }

            if (filter == FilterListingTypes.All || filter == FilterListingTypes.None)
            {
                requestNode.Add(BuildItemFilterXElement(nameSpace, "ListingType", FilterListingTypes.All.ToString()));
            }
            else
            {
                // Example: Auction combined with FixedPrice yields a ListingType filter with
                // values "Auction" and "FixedPrice". A filter with none of these bits still adds
                // the element, with a name and no values.
                XElement ListingTypeElement = BuildItemFilterXElement(nameSpace, "ListingType");
                if ((FilterListingTypes.Auction & filter) == FilterListingTypes.Auction)
                {
                    ListingTypeElement.Add(BuildSimpleXElement(nameSpace, "value", FilterListingTypes.Auction.ToString()));
                }

                if ((FilterListingTypes.AuctionWithBIN & filter) == FilterListingTypes.AuctionWithBIN)
                {
                    ListingTypeElement.Add(BuildSimpleXElement(nameSpace, "value", FilterListingTypes.AuctionWithBIN.ToString()));
                }

                if ((FilterListingTypes.Classified & filter) == FilterListingTypes.Classified)
                {
                    ListingTypeElement.Add(BuildSimpleXElement(nameSpace, "value", FilterListingTypes.Classified.ToString()));
                }

                if ((FilterListingTypes.FixedPrice & filter) == FilterListingTypes.FixedPrice)
                {
                    ListingTypeElement.Add(BuildSimpleXElement(nameSpace, "value", FilterListingTypes.FixedPrice.ToString()));
                }

                if ((FilterListingTypes.StoreInventory & filter) == FilterListingTypes.StoreInventory)
                {
                    ListingTypeElement.Add(BuildSimpleXElement(nameSpace, "value", FilterListingTypes.StoreInventory.ToString()));
                }

                requestNode.Add(ListingTypeElement);
            }
        }

        /// <summary>
        /// Adds one Condition filter with a value per id, in list order. The three known id
        /// constants map to "Unspecified", "New" and "Used", any other id passes through unchanged,
        /// and duplicate ids give duplicate values.
        /// </summary>
        internal static void AddCondition(string nameSpace, XElement requestNode, List<string> conditionList)
        {
            if (requestNode == null || conditionList == null || conditionList.Count == 0)
            {
                return;
            }

            bool valueAdded = false;
            XElement conditionElement = BuildItemFilterXElement(nameSpace, "Condition");
            foreach (string id in conditionList)
            {
                // The itemFilter.value can be 'Unspecified', 'New', 'Used' or the id of a category.
                if (id == FindingParameters.kConditionIdUnspecified)
                {
                    // Unspecified
                    conditionElement.Add(BuildSimpleXElement(nameSpace, "value", "Unspecified"));
                }
                else if (id == FindingParameters.kConditionIdNew)
                {
                    // New
                    conditionElement.Add(BuildSimpleXElement(nameSpace, "value", "New"));
                }
                else if (id == FindingParameters.kConditionIdUsed)
                {
                    // Used
                    conditionElement.Add(BuildSimpleXElement(nameSpace, "value", "Used"));
                }
                else
                {
                    // Some other Id that can be added 'as-is'.
                    conditionElement.Add(BuildSimpleXElement(nameSpace, "value", id));
                }

                valueAdded = true;
            }

            if (valueAdded)
            {
                requestNode.Add(conditionElement);
            }
        }

        /// <summary>
        /// Writes a price filter whose value is the amount with two decimals in the invariant
        /// culture, so 12.5 becomes "12.50"; zero is written, while negative amounts are skipped.
        /// </summary>
        internal static void AddPriceGeneric(string nameSpace, XElement requestNode, string itemFilterName, AmountType inPrice)
        {
            if (requestNode == null || itemFilterName == null || inPrice == null || inPrice.Value < 0.0)
            {
                return;
            }

            XElement priceElement = BuildItemFilterXElement(nameSpace, itemFilterName, inPrice.Value.ToString("0.00", CultureInfo.InvariantCulture));
            // When a currency is set, paramName "Currency" and its paramValue follow the value
            // inside the same itemFilter.
            if (inPrice.CurrencyID != null)
            {
                priceElement.Add(BuildSimpleXElement(nameSpace, "paramName", "Currency"));
                priceElement.Add(BuildSimpleXElement(nameSpace, "paramValue", inPrice.CurrencyID));
            }

            requestNode.Add(priceElement);
        }

        /// <summary>
        /// Every itemFilter starts with its name child; the other overloads append value children
        /// after it, so the name always comes before the values.
        /// </summary>
        internal static XElement BuildItemFilterXElement(string nameSpace, string filtername)
        {
            XElement itemFilter = new XElement(XName.Get("itemFilter", nameSpace));
            itemFilter.Add(new XElement(XName.Get("name", nameSpace), filtername));
            return itemFilter;
        }

        internal static XElement BuildItemFilterXElement(string nameSpace, string filtername, string filtervalue)
        {
            XElement itemFilter = BuildItemFilterXElement(nameSpace, filtername);
            itemFilter.Add(BuildSimpleXElement(nameSpace, "value", filtervalue));
            return itemFilter;
        }

        /// <summary>
        /// Adds one value child per array entry, in order; a null array makes the foreach throw.
        /// </summary>
        internal static XElement BuildItemFilterXElement(string nameSpace, string filtername, string[] filtervalues)
        {
            XElement itemFilter = BuildItemFilterXElement(nameSpace, filtername);
            foreach (string filterValue in filtervalues)
            {
                itemFilter.Add(BuildSimpleXElement(nameSpace, "value", filterValue));
            }

            return itemFilter;
        }

        /// <summary>
        /// XName.Get with an empty namespace string yields an element in no namespace; a null value
        /// gives an empty element.
        /// </summary>
        internal static XElement BuildSimpleXElement(string nameSpace, string name, string value)
        {
            return new XElement(XName.Get(name, nameSpace), value);
        }
    }
}
