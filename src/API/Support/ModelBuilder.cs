/*
 * Turns XML elements from eBay API responses into the library's model objects: prices, shipping
 * options, users, business-seller details, variations, item specifics and whole listing items.
 * Nearly every lookup qualifies element names with EbayConstants.BaseResultServiceNamespace, so
 * elements in another namespace are simply not found and the defaults apply. The small converters,
 * such as ToAmountType and ToEbayUser, are combined by the larger item builders.
 * ToEbayItemFromShopping fills the shopping-specific fields and then hands the same item to
 * FromShared. FromShared sets the listing type, branches on auction or fixed price, and calls
 * FromSharedVariation, ToVariations and ToBusinessSeller. Many builders take an existing or
 * default object and overwrite only the fields whose elements are present, so the order of calls
 * decides which value wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using System.Globalization;
using eBay.Common.eBay.API.Services.Shopping;

namespace eBay.Common.eBay.API.Support
{
   /// <summary>
   /// Provides methods to consistently build commonly-used model objects
   /// from a given XML element.
   /// </summary>
   internal static class ModelBuilder
   {
      /// <summary>
      /// Reads a money amount: the element text is the number and a currency attribute supplies the
      /// code. A null node returns defaultValue unchanged, so callers can pass a field's current
      /// value to keep it when the element is absent. The node is expected to carry its currency
      /// under one of the three attribute spellings checked below.
      /// </summary>
      internal static AmountType ToAmountType(this XElement currencyNode, AmountType defaultValue = null)
      {
         AmountType value = defaultValue;

         if (currencyNode != null)
         {
            // Spellings are tried in the order currencyID, currencyId, CurrencyID, and the first
            // one present is used.
            XAttribute currencyIdAttr = currencyNode.Attribute("currencyID");
            if (currencyIdAttr == null)
               currencyIdAttr = currencyNode.Attribute("currencyId");
            if (currencyIdAttr == null)
               currencyIdAttr = currencyNode.Attribute("CurrencyID");
            var amount = Convert.ToDouble(currencyNode.Value, CultureInfo.InvariantCulture);
            value = new AmountType(amount, currencyIdAttr.Value);
         }

         return value;
      }

      /// <summary>
      /// Builds one shipping option from a shipping-service element. It returns null when the node
      /// is null or has no ShippingServiceName, which lets ToShippingServiceOptionList drop such
      /// entries. The insurance arguments come from the caller and are applied to every option
      /// built from the same call.
      /// </summary>
      internal static ShippingServiceOption ToShippingServiceOption(XElement rootNode, AmountType insuranceCost = null, InsuranceOptionType insuranceOption = InsuranceOptionType.Unknown)
      {
         ShippingServiceOption result = null;

         if (rootNode != null)
         {
            // ns is the base result-service namespace, and every child lookup below is qualified
            // with it.
            XNamespace ns = EbayConstants.BaseResultServiceNamespace;

            string serviceName = rootNode.GetChildString(ns, "ShippingServiceName");
            if (string.IsNullOrEmpty(serviceName))
               return result;

            result = new ShippingServiceOption();

            result.ShippingType = rootNode.GetChildString(ns + "ShippingType").ToShippingType();
            // Domestic versus international is decided by the element's own name, not by a child
            // value. An element whose local name begins with International sets true, and any
            // other name sets false.
            result.InternationalService = !string.IsNullOrEmpty(rootNode.Name.LocalName) && rootNode.Name.LocalName.StartsWith("International");
            result.ExpeditedService = rootNode.GetChildBool(ns, "ExpeditedService");
            result.ShippingServiceName = rootNode.GetChildString(ns, "ShippingServiceName");

            result.ShippingServiceCost = ToAmountType(rootNode.Element(ns + "ShippingServiceCost"));
            result.ShippingServiceAdditionalCost = ToAmountType(rootNode.Element(ns + "ShippingServiceAdditionalCost"));

            // The option's own ShippingInsuranceCost wins. When that element is missing, or
            // HasNonZeroValue reports no non-zero amount, the caller's insuranceCost is used
            // instead, and that value may itself be null.
            result.InsuranceCost = ToAmountType(rootNode.Element(ns + "ShippingInsuranceCost"));
            if (!AmountType.HasNonZeroValue(result.InsuranceCost))
               result.InsuranceCost = insuranceCost;
            // The insurance option is always taken from the argument, since no child element is
            // read for it.
            result.InsuranceOption = insuranceOption;

            result.ShippingServicePriority = rootNode.GetChildInteger(ns, "ShippingServicePriority");

            result.ShippingTimeMin = rootNode.GetChildInteger(ns, "ShippingTimeMin");
            result.ShippingTimeMax = rootNode.GetChildInteger(ns, "ShippingTimeMax");

            // ShipsTo is assigned only when the helper returns an array, so a missing list leaves
            // the property at its constructed value.
            string[] shipTos = rootNode.GetChildrenStringArray(ns, "ShipsTo");
            if (shipTos != null)
               result.ShipsTo = ShippingLocationSet.InitWithLocationArray(shipTos);
         }

         return result;
      }

      /// <summary>
      /// Converts a sequence of shipping-service elements and skips those that
      /// ToShippingServiceOption rejects. A null sequence gives an empty list, but a non-null
      /// sequence with no usable options gives null, so callers must handle both shapes.
      /// </summary>
      internal static List<ShippingServiceOption> ToShippingServiceOptionList(IEnumerable<XElement> nodes, AmountType insuranceCost = null, InsuranceOptionType insuranceOption = InsuranceOptionType.Unknown)
      {
         List<ShippingServiceOption> result = new List<ShippingServiceOption>();

         if (nodes != null)
         {
            result = new List<ShippingServiceOption>();
            ShippingServiceOption option;
            foreach (XElement node in nodes)
            {
               option = ToShippingServiceOption(node, insuranceCost, insuranceOption);
               if (option != null)
                  result.Add(option);
            }
            // For example, two nodes that both lack ShippingServiceName leave Count at 0, and the
            // method returns null rather than an empty list.
            if (result.Count == 0)
               result = null;
         }

         return result;
      }

      /// <summary>
      /// Reads only the UserID into Username. When defaultUser is supplied it is changed in place
      /// and returned, so the caller's object is modified. A null rootNode returns defaultUser
      /// untouched.
      /// </summary>
      internal static EbayUser ToEbayUser_IdOnly(XElement rootNode, EbayUser defaultUser = null)
      {
         EbayUser result = defaultUser;

         if (rootNode != null)
         {
            XNamespace ns = EbayConstants.BaseResultServiceNamespace;
            if (result == null)
               result = new EbayUser(null);
            result.Username = rootNode.GetChildString(ns + "UserID");
         }

         return result;
      }

      /// <summary>
      /// Fills the username, small image URL, feedback score, positive-feedback percent and
      /// registration date from a user element. Like ToEbayUser_IdOnly, it writes into defaultUser
      /// when one is given and otherwise into a new EbayUser. The item builders pass null for
      /// sellers, so each seller is a fresh object. They pass the existing HighBidder, so bidder
      /// data is refreshed in place.
      /// </summary>
      internal static EbayUser ToEbayUser(this XElement rootNode, EbayUser defaultUser = null)
      {
         EbayUser result = defaultUser;

         if (rootNode != null)
         {
            XNamespace ns = EbayConstants.BaseResultServiceNamespace;
            if (result == null)
               result = new EbayUser(null);
            result.Username = rootNode.GetChildString(ns + "UserID");
            result.UserImageUrl = rootNode.GetChildString(ns + "MyWorldSmallImage");

            result.Score = rootNode.GetChildInteger(ns + "FeedbackScore");

            result.FeedbackRate = rootNode.GetChildDouble(ns + "PositiveFeedbackPercent");

            result.UserSince = rootNode.GetChildDateTime(ns + "RegistrationDate");
         }

         return result;
      }

      /// <summary>
      /// Reads the page number, entries per page, total pages and total entries from the
      /// PaginationResult child in the given namespace. It returns null when that child is absent,
      /// and the returned object carries only these four counters.
      /// </summary>
      internal static PagedResults<T> ToPagedResultsFromTrading<T>(XElement xml, IList<T> items, XNamespace xNamespace)
      {
         XElement paginationNode = xml.Element(xNamespace + "PaginationResult");
         if (paginationNode != null)
         {
            PagedResults<T> result = new PagedResults<T>()
            {
               PageNumber = paginationNode.GetChildInteger(xNamespace + "PageNumber"),
               EntriesPerPage = paginationNode.GetChildInteger(xNamespace + "EntriesPerPage"),
               TotalPages = paginationNode.GetChildInteger(xNamespace + "TotalNumberOfPages"),
               TotalEntries = paginationNode.GetChildInteger(xNamespace + "TotalNumberOfEntries")
            };

            return result;
         }

         return null;
      }

      /// <summary>
      /// Reads business-seller details from anywhere under rootNode: Descendants searches the whole
      /// subtree, and only the first BusinessSellerDetails match is used. When none is found,
      /// defaultBS is returned as passed. When one is found, a new BusinessSeller replaces
      /// defaultBS entirely, so none of its fields survive.
      /// </summary>
      internal static BusinessSeller ToBusinessSeller(XElement rootNode, BusinessSeller defaultBS = null)
      {
         BusinessSeller result = defaultBS;

         if (rootNode != null)
         {
            XNamespace ns = EbayConstants.BaseResultServiceNamespace;

            var bsds = from itemContent in rootNode.Descendants(ns + "BusinessSellerDetails")
                       select itemContent;

            if (bsds != null && bsds.FirstOrDefault() != null)
            {
               result = new BusinessSeller();

               XElement businessDetails = bsds.FirstOrDefault();

               // Company, owner, phone and postal fields all come from the Address child. Each is
               // copied only when its element exists, so a missing one leaves that property at its
               // constructed value.
               XElement address = businessDetails.Element(ns + "Address");

               if (address != null)
               {
                  XElement element = address.Element(ns + "CompanyName");
                  if (element != null)
                  {
                     result.CompanyName = element.Value;
                  }

                  XElement firstNameElement = address.Element(ns + "FirstName");
                  XElement lastNameElement = address.Element(ns + "LastName");

                  // OwnerName is set only when both name parts exist. FirstName "A" with LastName
                  // "B" gives "A B", while a lone first name leaves OwnerName unset.
                  if (firstNameElement != null && lastNameElement != null)
                  {
                     result.OwnerName = string.Format("{0} {1}", firstNameElement.Value, lastNameElement.Value);
                  }

                  element = address.Element(ns + "Phone");
                  if (element != null)
                  {
                     result.Phone = element.Value;
                  }

                  element = address.Element(ns + "Street1");
                  if (element != null)
                  {
                     result.Street1 = element.Value;
                  }

                  element = address.Element(ns + "Street2");
                  if (element != null)
                  {
                     result.Street2 = element.Value;
                  }

                  element = address.Element(ns + "CityName");
                  if (element != null)
                  {
                     // City is stored with one space in front of the element text, so a CityName
                     // of "X" becomes " X".
                     result.City = " " + element.Value;
                  }

                  element = address.Element(ns + "PostalCode");
                  if (element != null)
                  {
                     result.PostalCode = element.Value;
                  }

                  element = address.Element(ns + "StateOrProvince");
                  if (element != null)
                  {
                     result.StateProvince = element.Value;
                  }

                  element = address.Element(ns + "CountryName");
                  if (element != null)
                  {
                     result.Country = element.Value;
                  }
               }

               // Email, fax, contact information, invoice, terms and registration number sit
               // directly under BusinessSellerDetails, not under Address.
               XElement detailsElement = businessDetails.Element(ns + "Email");

               if (detailsElement != null)
               {
                  result.Email = detailsElement.Value;
               }

               detailsElement = businessDetails.Element(ns + "Fax");
               if (detailsElement != null)
               {
                  result.Fax = detailsElement.Value;
               }

               detailsElement = businessDetails.Element(ns + "AdditionalContactInformation");
               if (detailsElement != null)
               {
                  result.AdditionalContactInformation = detailsElement.Value;
               }

               detailsElement = businessDetails.Element(ns + "LegalInvoice");
               if (detailsElement != null)
               {
                  result.LegalInvoice = detailsElement.Value;
               }

               detailsElement = businessDetails.Element(ns + "TermsAndConditions");
               if (detailsElement != null)
               {
                  result.TermsAndConditions = detailsElement.Value;
               }

               detailsElement = businessDetails.Element(ns + "TradeRegistrationNumber");
               if (detailsElement != null)
               {
                  result.TradeRegistrationNumber = detailsElement.Value;
               }

               // VATPercent is read through GetChildDouble, unlike the string fields around it,
               // and is assigned whenever VATDetails exists.
               XElement vatElement = businessDetails.Element(ns + "VATDetails");

               if (vatElement != null)
               {
                  detailsElement = vatElement.Element(ns + "VATSite");
                  if (detailsElement != null)
                  {
                     result.VATSite = detailsElement.Value;
                  }

                  detailsElement = vatElement.Element(ns + "VATID");
                  if (detailsElement != null)
                  {
                     result.VATId = detailsElement.Value;
                  }

                  result.VATPercent = vatElement.GetChildDouble(ns + "VATPercent");
               }

               // The return policy is searched from rootNode, not from businessDetails, so it can
               // come from anywhere in the item. Its Description text is preferred.
               // ReturnsAccepted text is used only when Description is absent, and ReturnPolicy
               // stays unset when neither exists.
               var rps = from itemContent in rootNode.Descendants(ns + "ReturnPolicy")
                         select itemContent;

               if (rps != null && rps.Count() > 0)
               {
                  XElement returnPolicyElement = rps.FirstOrDefault();
                  XElement rpe = returnPolicyElement.Element(ns + "Description");
                  if (rpe != null)
                  {
                     result.ReturnPolicy = rpe.Value;
                  }
                  else
                  {
                     rpe = returnPolicyElement.Element(ns + "ReturnsAccepted");
                     if (rpe != null)
                     {
                        result.ReturnPolicy = rpe.Value;
                     }
                  }
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Turns NameValueList children into name/values pairs. An entry is kept only when it has a
      /// non-empty Name and at least one Value. For example, Name "Color" with Values "Red" and
      /// "Blue" adds one pair holding two values, while a Name with no Value elements is dropped.
      /// The list is created lazily, so the result is null, never empty, when nothing is kept or
      /// rootNode is null.
      /// </summary>
      internal static NameValuesList ToVariationSpecifics(XElement rootNode)
      {
         NameValuesList result = null;

         if (rootNode != null)
         {
            XNamespace ns = EbayConstants.BaseResultServiceNamespace;

            var elements = rootNode.Elements(ns + "NameValueList");

            if (elements != null)
            {
               string name;
               List<string> values;

               foreach (XElement element in elements)
               {
                  name = element.GetChildString(ns, "Name");
                  values = new List<string>();
                  foreach (XElement node in element.Elements(ns + "Value"))
                  {
                     values.Add(node.Value);
                  }
                  if (!string.IsNullOrEmpty(name) && values.Count > 0)
                  {
                     if (result == null)
                        result = new NameValuesList();

                     result.Add(new NameValues(name, values));
                  }
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Builds the picture sets for one variation dimension. VariationSpecificName is read once
      /// from rootNode and shared by every set. Each VariationSpecificPictureSet adds a pair of its
      /// VariationSpecificValue and its PictureURL texts, but only if that value is non-empty and
      /// at least one URL exists. The method returns null when no set qualifies.
      /// </summary>
      internal static VariationPictures ToVariationPictures(XElement rootNode)
      {
         VariationPictures result = null;

         if (rootNode != null)
         {
            XNamespace ns = EbayConstants.BaseResultServiceNamespace;

            string variationName = rootNode.GetChildString(ns, "VariationSpecificName");

            var elements = rootNode.Elements(ns + "VariationSpecificPictureSet");

            if (elements != null && elements.Count() > 0)
            {
               string value = null;
               List<string> pictureUrls = null;
               IEnumerable<XElement> pictureNodes;
               foreach (XElement element in elements)
               {
                  value = element.GetChildString(ns, "VariationSpecificValue");
                  // pictureUrls is reset for each set so that a set without PictureURL elements
                  // cannot reuse the previous set's list.
                  pictureUrls = null;
                  pictureNodes = element.Elements(ns + "PictureURL");
                  if (pictureNodes != null && pictureNodes.Count() > 0)
                  {
                     pictureUrls = new List<string>();
                     foreach (XElement picElement in pictureNodes)
                     {
                        pictureUrls.Add(picElement.Value);
                     }
                  }
                  if (!string.IsNullOrEmpty(value) && pictureUrls != null && pictureUrls.Count() > 0)
                  {
                     if (result == null)
                     {
                        result = new VariationPictures();
                        result.VariationName = variationName;
                        result.VariationValuePictures = new NameValuesList();
                     }

                     result.VariationValuePictures.Add(new NameValues(value, pictureUrls));
                  }
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Converts Variation elements into Variation models. It keeps only those that have a
      /// VariationSpecifics child and at least one unit still available. It returns null when the
      /// input is null or empty, or when no variation qualifies.
      /// </summary>
      internal static List<Variation> ToVariations(IEnumerable<XElement> rootNodes)
      {
         List<Variation> result = null;

         if (rootNodes != null && rootNodes.Count() > 0)
         {
            XNamespace ns = EbayConstants.BaseResultServiceNamespace;

            Variation variation;

            foreach (XElement element in rootNodes)
            {
               XElement specifics = element.Element(ns + "VariationSpecifics");

               // Variations without a VariationSpecifics child are skipped before any quantity is
               // read.
               if (specifics != null)
               {
                  variation = new Variation();
                  XElement quantity = element.Element(ns + "Quantity");
                  XElement sellingStatus = element.Element(ns + "SellingStatus");
                  XElement soldQuantity = sellingStatus != null ?
                        sellingStatus.Element(ns + "QuantitySold") : null;
                  // Available units are Quantity minus SellingStatus/QuantitySold. Quantity 10
                  // with 3 sold gives 7 and the variation is kept, while 5 with 5 sold gives 0 and
                  // it is skipped. If either element is missing the count is 0, which also skips
                  // the variation. Text that is not an integer makes int.Parse throw.
                  if (quantity != null && soldQuantity != null)
                  {
                     variation.QuantityAvailable = int.Parse(quantity.Value) - int.Parse(soldQuantity.Value);
                  }
                  else
                  {
                     variation.QuantityAvailable = 0;
                  }

                  if (variation.QuantityAvailable >= 1)
                  {
                     variation.SKU = element.GetChildString(ns, "SKU");
                     variation.VariationID = element.GetChildString(ns, "VariationID");
                     variation.VariationTitle = element.GetChildString(ns, "VariationTitle");
                     // Passing the new variation's own StartPrice as the default keeps its
                     // constructed value when the StartPrice element is absent.
                     variation.StartPrice = ModelBuilder.ToAmountType(element.Element(ns + "StartPrice"), variation.StartPrice);
                     variation.VariationSpecifics = ModelBuilder.ToVariationSpecifics(specifics);

                     if (result == null)
                        result = new List<Variation>();

                     result.Add(variation);
                  }
               }
            }
         }

         return result;
      }

      /// <summary>
      /// Applies the fields common to listing responses onto an existing item and returns that same
      /// instance. A null element returns the item unchanged. Many assignments pass the item's
      /// current value as the default, so absent elements keep it. ListingType and PaymentMethods
      /// are assigned even when their elements are missing.
      /// </summary>
      internal static EbayItem ToEbayItemFromShared(EbayItem item, XElement element)
      {
         XNamespace ns = EbayConstants.BaseResultServiceNamespace;

         if (element == null)
            return item;

         // Top-level prices are read first. A ListingDetails block further down overrides them
         // only where it has its own price elements.
         item.BuyItNowPrice = ModelBuilder.ToAmountType(element.Element(ns + "BuyItNowPrice"), item.BuyItNowPrice);
         item.ConvertedBuyItNowPrice = ModelBuilder.ToAmountType(element.Element(ns + "ConvertedBuyItNowPrice"), item.ConvertedBuyItNowPrice);

         XElement itemNode = element.Element(ns + "ItemID");
         if (itemNode != null)
         {
            item.Id = itemNode.Value;
         }

         // Title is filled only when the item has none yet, so a title set by an earlier step is
         // never replaced here.
         if (string.IsNullOrEmpty(item.Title))
         {
            itemNode = element.Element(ns + "Title");
            if (itemNode != null)
            {
               item.Title = itemNode.Value;
            }
         }

         itemNode = element.Element(ns + "Subtitle");
         if (itemNode != null)
         {
            item.SubTitle = itemNode.Value;
         }

         itemNode = element.Element(ns + "TimeLeft");
         if (itemNode != null)
         {
            item.TimeLeft = ParseUtils.ParseTimeLeft(itemNode.Value);
         }

         // The auction and fixed-price checks further down read the item after this assignment, so
         // ListingType has to be set before them.
         item.ListingType = element.GetChildString(ns + "ListingType").ToListingType();

         itemNode = element.Element(ns + "Location");
         if (itemNode != null)
         {
            item.Location = itemNode.Value;
         }

         // A single PaymentMethods element is copied as is. Several are joined with ", ", so
         // elements A and B give "A, B", and no elements give an empty string.
         var paymentNodes = element.Elements(ns + "PaymentMethods");
         if (paymentNodes.Count() == 1)
         {
            item.PaymentMethods = paymentNodes.First().Value;
         }
         else
         {
            List<string> payMethsList = new List<string>();
            foreach (XElement pm in paymentNodes)
            {
               payMethsList.Add(pm.Value);
            }

            item.PaymentMethods = string.Join(", ", payMethsList.ToArray());
         }

         // Here the condition fields keep the item's earlier values when their elements are
         // missing.
         item.ConditionId = element.GetChildInteger(ns + "ConditionID", item.ConditionId);
         item.Condition = element.GetChildString(ns + "ConditionDisplayName", item.Condition);

         item.ViewItemUrl = element.GetChildString(ns + "ViewItemURLForNaturalSearch", item.ViewItemUrl);

         item.AutoPay = element.GetChildBool(ns + "AutoPay", item.AutoPay);

         XElement listingDetailsNode = element.Element(ns + "ListingDetails");
         if (listingDetailsNode != null)
         {
            item.BuyItNowPrice = ModelBuilder.ToAmountType(listingDetailsNode.Element(ns + "BuyItNowPrice"), item.BuyItNowPrice);
            item.ConvertedBuyItNowPrice = ModelBuilder.ToAmountType(listingDetailsNode.Element(ns + "ConvertedBuyItNowPrice"), item.ConvertedBuyItNowPrice);
         }

         // BuyItNowAvailable is taken from ListingDetails whenever that block exists, even if the
         // block lacks this child. Only when there is no ListingDetails is the top-level element
         // used. bool.Parse accepts true or false in any letter case and throws on any other text.
         if (listingDetailsNode != null)
         {
            itemNode = listingDetailsNode.Element(ns + "BuyItNowAvailable");
         }
         else
         {
            itemNode = element.Element(ns + "BuyItNowAvailable");
         }
         if (itemNode != null && !string.IsNullOrEmpty(itemNode.Value))
         {
            item.BuyItNowAvailable = bool.Parse(itemNode.Value);
         }

         if (item.IsAuctionType)
         {
            // For auctions, the first HighBidder anywhere under the element refreshes the existing
            // HighBidder object. Quantity is then read directly, with the current value as
            // fallback.
            var highBidderBBs = from highBidderContent in element.Descendants(ns + "HighBidder")
                                select highBidderContent;

            var highBidderBB = highBidderBBs.FirstOrDefault();
            if (highBidderBB != null)
            {
               item.HighBidder = ModelBuilder.ToEbayUser(highBidderBB, item.HighBidder);
            }

            item.QuantityAvailable = element.GetChildInteger(ns, "Quantity", item.QuantityAvailable);
         }
         else if (item.IsFixedPriceType)
         {
            // Fixed-price items always get ReserveMet set to true before the quantity is worked
            // out.
            item.ReserveMet = true;

            // QuantitySold is looked for directly under the item and, failing that, inside
            // SellingStatus. Quantity 8 with 2 sold gives 6, Quantity 8 with no sold count gives
            // 8, and no Quantity gives 0.
            XElement quantity = element.Element(ns + "Quantity");
            XElement soldQuantity = element.Element(ns + "QuantitySold");
            if(soldQuantity == null)
            {
               XElement sellingStatus = element.Element(ns + "SellingStatus");
               soldQuantity = sellingStatus != null ?
                     sellingStatus.Element(ns + "QuantitySold") : null;
            }
            if (quantity != null && soldQuantity != null)
            {
               item.QuantityAvailable = int.Parse(quantity.Value) - int.Parse(soldQuantity.Value);
            }
            else if(quantity != null && soldQuantity == null)
            {
               item.QuantityAvailable = int.Parse(quantity.Value);
            }
            else
            {
               item.QuantityAvailable = 0;
            }

            item.LotSize = element.GetChildInteger(ns + "LotSize", item.LotSize);
            // Variation data is read only for fixed-price items, through FromSharedVariation.
            item = ModelBuilder.FromSharedVariation(element, item);
         }

         //Seller
         var sellerAEs = from itemContent in element.Descendants(ns + "Seller")
                         select itemContent;

         // Seller is built from the first Seller element in the whole subtree with a null default,
         // so it replaces any earlier Seller object, and that element's VATStatus child sets
         // VatStatus. Business-seller details are then rebuilt from the item element; the old
         // value is kept only when no BusinessSellerDetails exist.
         if (sellerAEs != null)
         {
            XElement sellerAE = sellerAEs.FirstOrDefault();
            if (sellerAE != null)
            {
               item.Seller = ModelBuilder.ToEbayUser(sellerAE, null);
               item.VatStatus = sellerAE.GetChildString(ns + "VATStatus").ToVATStatusCodeType();
            }

            item.BusinessSellerDetails = ModelBuilder.ToBusinessSeller(element, item.BusinessSellerDetails);
         }

         return item;
      }

      /// <summary>
      /// Reads a Variations block. The item-level specifics come from VariationSpecificsSet and are
      /// assigned even when null, replacing any previous specifics. The individual variations and
      /// their pictures are read only when those specifics exist; otherwise Variations and
      /// VariationPictures keep their prior values.
      /// </summary>
      private static EbayItem FromSharedVariation(XElement element, EbayItem item)
      {
         XNamespace ns = EbayConstants.BaseResultServiceNamespace;

         XElement variationsNode = element.Element(ns + "Variations");
         if (variationsNode != null)
         {
            item.VariationSpecifics = ModelBuilder.ToVariationSpecifics(variationsNode.Element(ns + "VariationSpecificsSet"));
            if (item.VariationSpecifics != null)
            {
               item.Variations = ModelBuilder.ToVariations(variationsNode.Elements(ns + "Variation"));
               item.VariationPictures = ModelBuilder.ToVariationPictures(variationsNode.Element(ns + "Pictures"));
            }
         }

         return item;
      }

      /// <summary>
      /// Convert a XNode that represents ItemSpecifics into an NameValuesList model.
      /// </summary>
      /// <param name="element">XElement presenting the Item</param>
      /// <returns>NameValuesList</returns>
      public static NameValuesList ToItemSpecifics(XElement element)
      {
         // Only the direct ItemSpecifics child is used. For each NameValueList with a non-empty
         // Name, the Value texts are filtered. Empty text and a lone "-" are dropped. Year and
         // Model Year values longer than four characters are cut to their first four. Values
         // containing "href=" or "img src" are dropped. A name whose values are all filtered out
         // is omitted, and the result is null when nothing is kept.
         XNamespace ns = EbayConstants.BaseResultServiceNamespace;

         NameValuesList result = null;

         XElement specificsRoot = element.Element(ns + "ItemSpecifics");
         if (specificsRoot != null)
         {
            var elements = specificsRoot.Elements(ns + "NameValueList");
            if (elements != null)
            {
               string name;
               List<string> values;
               IEnumerable<XElement> valueItems;
               string value;
               foreach (XElement nameValueElement in elements)
               {
                  name = nameValueElement.GetChildString(ns + "Name");
                  if (!string.IsNullOrEmpty(name))
                  {
                     values = new List<string>();
                     valueItems = nameValueElement.Elements(ns + "Value");
                     foreach (XElement valueElement in valueItems)
                     {
                        value = valueElement.Value;
                        if (!string.IsNullOrEmpty(value) && !value.Equals("-"))
                        {
                           // The name comparison is exact and case-sensitive. For example, a Year
                           // of "2015-2018" becomes "2015", while a four-character value such as
                           // "2015" falls through to the markup check instead.
                           if (string.Equals(name, "Year") || string.Equals(name, "Model Year"))
                           {
                              if (value.Length > 4)
                              {
                                 values.Add(value.Substring(0, 4));
                                 // continue skips the markup check, so a truncated year is added
                                 // without being tested for href= or img src.
                                 continue;
                              }
                           }
                           if (!value.Contains("href=") && !value.Contains("img src"))
                           {
                              values.Add(value);
                           }
                        }
                     }
                     if (values.Count > 0)
                     {
                        if (result == null)
                           result = new NameValuesList();

                        result.Add(new NameValues(name, values));
                     }
                  }
               }
            }
         }

         if (result != null && result.Count < 1)
            result = null;

         return result;
      }

      /// <summary>
      /// Builds and populates an EBayItem from an GetSingleItemResponse
      /// </summary>
      /// <param name="element">XElement presenting the Item</param>
      /// <param name="item">EbayItem</param>
      /// <param name="response">ApiResponse</param>
      /// <returns>EbayItem</returns>
      public static EbayItem ToEbayItemFromShopping(XElement element, EbayItem item, ApiResponse response)
      {
         // Reusing an item clears its picture, variation and specifics collections in place and
         // keeps the same list objects, so anything holding those lists sees them emptied. The
         // clearing happens before the null-element check, so a null element still returns the
         // item with those lists empty.
         if (item == null)
            item = new EbayItem();
         else
         {
            if (item.PictureUrls != null)
               item.PictureUrls.Clear();
            if (item.Variations != null)
               item.Variations.Clear();
            if (item.VariationSpecifics != null)
               item.VariationSpecifics.Clear();
         }

         XNamespace ns = EbayConstants.BaseResultServiceNamespace;

         if (element == null)
            return item;

         // Title is set here from the element. That makes FromShared's own title step do nothing
         // whenever a Title element exists or the item already had a title.
         item.Title = element.GetChildString(ns + "Title", item.Title);

         // Without a Site element, SiteId becomes Unknown rather than keeping its old value. A
         // site code is mapped through EbaySettings.Instance.
         XElement siteElement = element.Element(ns + "Site");
         if (siteElement != null)
         {
            item.SiteId = EbaySettings.Instance.SiteIdFromSiteCode(siteElement.Value);
         }
         else
         {
            item.SiteId = EbaySiteId.Unknown;
         }

         item.BidCount = element.GetChildInteger(ns + "BidCount", item.BidCount);
         item.MinimumToBid = ModelBuilder.ToAmountType(element.Element(ns + "MinimumToBid"), item.MinimumToBid);

         // Descendants collects every PictureURL at any depth, including ones nested inside
         // variation picture sets. The first URL added also becomes ThumbPictureUrlHighRes.
         // Because the list was cleared or created above, that is the first URL of this element.
         var picNodes = element.Descendants(ns + "PictureURL");
         if (picNodes.Count() > 0)
         {
            if (item.PictureUrls == null)
               item.PictureUrls = new List<string>();

            foreach (XElement picNode in picNodes)
            {
               item.PictureUrls.Add(picNode.Value);

               if (item.PictureUrls.Count() == 1)
               {
                  item.ThumbPictureUrlHighRes = picNode.Value;
               }
            }
         }

         // CurrencyId follows CurrentPrice and is left unchanged when CurrentPrice is still null
         // after reading.
         item.CurrentPrice = ModelBuilder.ToAmountType(element.Element(ns + "CurrentPrice"), item.CurrentPrice);
         if (item.CurrentPrice != null)
            item.CurrencyId = item.CurrentPrice.CurrencyID;

         item.ConvertedCurrentPrice = ModelBuilder.ToAmountType(element.Element(ns + "ConvertedCurrentPrice"), item.ConvertedCurrentPrice);

         XElement galNode = element.Element(ns + "GalleryURL");
         if (galNode != null)
         {
            item.ThumbPictureUrl = galNode.Value;
         }

         XElement boRequestEnabledNode = element.Element(ns + "BestOfferEnabled");
         if (boRequestEnabledNode != null)
         {
            // Only the exact lowercase text "true" enables best offers. Any other text, including
            // "True", sets the flag to false.
            item.BestOfferEnabled = boRequestEnabledNode.Value == "true";
         }

         // ReserveMet ends up true when the element is missing or holds anything other than
         // "false", and false only for exactly "false".
         XElement reserveMetNode = element.Element(ns + "ReserveMet");
         if (reserveMetNode != null && reserveMetNode.Value != "false")
            item.ReserveMet = true;
         if (reserveMetNode == null)
            item.ReserveMet = true;
         if (reserveMetNode != null && reserveMetNode.Value == "false")
            item.ReserveMet = false;

         // ShipToLocations and ExcludeShipToLocations are replaced only when their lists are
         // present. shipTos is kept in a local because the local-pickup logic below checks it.
         string[] shipTos = element.GetChildrenStringArray(ns, "ShipToLocations");
         if (shipTos != null)
            item.ShipToLocations = Models.ShippingLocationSet.InitWithLocationArray(shipTos);
         string[] excludeShipTos = element.GetChildrenStringArray(ns, "ExcludeShipToLocation");
         if (excludeShipTos != null)
            item.ExcludeShipToLocations = Models.ShippingLocationSet.InitWithLocationArray(excludeShipTos);

         // With a ShippingCostSummary, the listed cost goes to ShippingCost, the
         // ShippingServiceCost value goes to ConvertedShippingCost, and HasShipping starts as
         // true. Without one, HasShipping is false and LocalPickup is left as it was.
         XElement shippingCostSummaryNode = element.Element(ns + "ShippingCostSummary");
         if (shippingCostSummaryNode != null)
         {
            item.ShippingType = shippingCostSummaryNode.GetChildString(ns + "ShippingType").ToShippingType();
            item.ShippingService = shippingCostSummaryNode.GetChildString(ns + "ShippingServiceName", item.ShippingService);
            item.ConvertedShippingCost = ModelBuilder.ToAmountType(shippingCostSummaryNode.Element(ns + "ShippingServiceCost"), item.ConvertedShippingCost);
            item.ShippingCost = ModelBuilder.ToAmountType(shippingCostSummaryNode.Element(ns + "ListedShippingServiceCost"), item.ShippingCost);
            item.HasShipping = true;

            XElement localPickupElement = shippingCostSummaryNode.Element(ns + "LocalPickup");
            // Local pickup is decided in this order. An explicit LocalPickup of true gives Yes.
            // Otherwise a non-empty ship-to list whose location set reports WillNotShip gives Yes.
            // Otherwise a shipping warning on a GetSingleItemResponse gives CannotBeDetermined.
            // Otherwise an unspecified shipping type or WillNotShip gives Yes and clears
            // HasShipping. If none of these match, LocalPickup keeps its previous value.
            if (localPickupElement != null && bool.Parse(localPickupElement.Value))
            {
               item.LocalPickup = LocalPickup.Yes;
            }
            else if (shipTos != null && shipTos.Count() > 0 && item.ShipToLocations.WillNotShip)
            {
               item.LocalPickup = LocalPickup.Yes;
            }
            else
            {
               bool exitFlag = false;
               // exitFlag stops the fallback check once the warning case has chosen
               // CannotBeDetermined. Any other response type, or a null response, skips the
               // warning case.
               GetSingleItemResponse gsiResponse = response as GetSingleItemResponse;
               if (gsiResponse != null && gsiResponse.HasShippingWarning)
               {
                  item.LocalPickup = LocalPickup.CannotBeDetermined;
                  exitFlag = true;
               }

               if (!exitFlag && (item.ShippingType == ShippingTypes.NotSpecified || (item.ShipToLocations != null && item.ShipToLocations.WillNotShip)))
               {
                  item.LocalPickup = LocalPickup.Yes;
                  item.HasShipping = false;
               }
            }
         }
         else
         {
            item.HasShipping = false;
         }

         item.HandlingTime = element.GetChildInteger(ns + "HandlingTime", item.HandlingTime);

         XElement returnPolicyNode = element.Element(ns + "ReturnPolicy");
         // A new ReturnPolicy replaces any previous one only when the element exists, and its
         // fields are copied as raw strings.
         if (returnPolicyNode != null)
         {
            Models.ReturnPolicy rPolicy = new Models.ReturnPolicy();
            rPolicy.Refund = returnPolicyNode.GetChildString(ns, "Refund");
            rPolicy.ReturnsAcceptedToken = returnPolicyNode.GetChildString(ns, "ReturnsAccepted");
            rPolicy.ReturnsWithin = returnPolicyNode.GetChildString(ns, "ReturnsWithin");
            rPolicy.ShippingCostPaidBy = returnPolicyNode.GetChildString(ns, "ShippingCostPaidBy");
            rPolicy.Description = returnPolicyNode.GetChildString(ns, "Description");
            item.ReturnPolicy = rPolicy;
         }

         // End and start times keep their previous values when their elements are missing.
         item.ListingEndTime = element.GetChildDateTime(ns + "EndTime", item.ListingEndTime);
         item.ListingStartTime = element.GetChildDateTime(ns + "StartTime", item.ListingStartTime);

         // Category Name
         item.CategoryName = element.GetChildString(ns + "PrimaryCategoryName", item.CategoryName);
         item.CategoryId = element.GetChildString(ns + "PrimaryCategoryID", item.CategoryId);

         XElement eMCElement = element.Element(ns + "EmbeddedMobileCheckoutEnabled");
         if (eMCElement != null)
         {
            // The text must equal "true" exactly for the flag to be set; any other text turns it
            // off.
            if (eMCElement.Value.CompareTo("true") == 0)
            {
               item.eMCEnabled = true;
            }
            else
            {
               item.eMCEnabled = false;
            }
         }
         else
         {
            item.eMCEnabled = true; // Defaut to enabled
         }

         // Unit type and quantity are touched only when UnitInfo exists, and each keeps its old
         // value when its own child is missing.
         XElement unitInfoNode = element.Element(ns + "UnitInfo");
         if(unitInfoNode != null)
         {
            item.UnitType = unitInfoNode.GetChildString(ns + "UnitType", item.UnitType);
            item.UnitQuantity = unitInfoNode.GetChildDouble(ns + "UnitQuantity", item.UnitQuantity);
         }

         // Shared listing fields are applied last through FromShared, so its unconditional
         // assignments, such as ListingType and Condition, override anything set earlier on the
         // item.
         return ModelBuilder.FromShared(item, element);
      }

      /// <summary>
      /// Mirrors ToEbayItemFromShared except for three fields. ConditionId and LotSize fall back to
      /// -1, and Condition falls back to GetChildString's own default, instead of keeping the
      /// item's current values. A reused item therefore loses those earlier values when the
      /// elements are missing.
      /// </summary>
      private static EbayItem FromShared(EbayItem item, XElement element)
      {
         XNamespace ns = EbayConstants.BaseResultServiceNamespace;

         if (element == null)
            return item;

         item.BuyItNowPrice = ModelBuilder.ToAmountType(element.Element(ns + "BuyItNowPrice"), item.BuyItNowPrice);
         item.ConvertedBuyItNowPrice = ModelBuilder.ToAmountType(element.Element(ns + "ConvertedBuyItNowPrice"), item.ConvertedBuyItNowPrice);

         XElement itemNode = element.Element(ns + "ItemID");
         if (itemNode != null)
         {
            item.Id = itemNode.Value;
         }

         if (string.IsNullOrEmpty(item.Title))
         {
            itemNode = element.Element(ns + "Title");
            if (itemNode != null)
            {
               item.Title = itemNode.Value;
            }
         }

         itemNode = element.Element(ns + "Subtitle");
         if (itemNode != null)
         {
            item.SubTitle = itemNode.Value;
         }

         itemNode = element.Element(ns + "TimeLeft");
         if (itemNode != null)
         {
            item.TimeLeft = ParseUtils.ParseTimeLeft(itemNode.Value);
         }

         item.ListingType = element.GetChildString(ns + "ListingType").ToListingType();

         itemNode = element.Element(ns + "Location");
         if (itemNode != null)
         {
            item.Location = itemNode.Value;
         }

         var paymentNodes = element.Elements(ns + "PaymentMethods");
         if (paymentNodes.Count() == 1)
         {
            item.PaymentMethods = paymentNodes.First().Value;
         }
         else
         {
            List<string> payMethsList = new List<string>();
            foreach (XElement pm in paymentNodes)
            {
               payMethsList.Add(pm.Value);
            }

            item.PaymentMethods = string.Join(", ", payMethsList.ToArray());
         }

         // When ConditionID is missing the id becomes -1, whatever the item held before.
         item.ConditionId = element.GetChildInteger(ns + "ConditionID", -1);
         item.Condition = element.GetChildString(ns + "ConditionDisplayName");

         item.ViewItemUrl = element.GetChildString(ns + "ViewItemURLForNaturalSearch", item.ViewItemUrl);

         item.AutoPay = element.GetChildBool(ns + "AutoPay", item.AutoPay);

         XElement listingDetailsNode = element.Element(ns + "ListingDetails");
         if (listingDetailsNode != null)
         {
            item.BuyItNowPrice = ModelBuilder.ToAmountType(listingDetailsNode.Element(ns + "BuyItNowPrice"), item.BuyItNowPrice);
            item.ConvertedBuyItNowPrice = ModelBuilder.ToAmountType(listingDetailsNode.Element(ns + "ConvertedBuyItNowPrice"), item.ConvertedBuyItNowPrice);
         }

         if (listingDetailsNode != null)
         {
            itemNode = listingDetailsNode.Element(ns + "BuyItNowAvailable");
         }
         else
         {
            itemNode = element.Element(ns + "BuyItNowAvailable");
         }
         if (itemNode != null && !string.IsNullOrEmpty(itemNode.Value))
         {
            item.BuyItNowAvailable = bool.Parse(itemNode.Value);
         }

         // Both branches read ListingType as assigned a few lines above. A listing type that is
         // neither auction nor fixed price leaves quantity, lot size and variations untouched.
         if (item.IsAuctionType)
         {
            var highBidderBBs = from highBidderContent in element.Descendants(ns + "HighBidder")
                                select highBidderContent;

            var highBidderBB = highBidderBBs.FirstOrDefault();
            if (highBidderBB != null)
            {
               item.HighBidder = ModelBuilder.ToEbayUser(highBidderBB, item.HighBidder);
            }

            item.QuantityAvailable = element.GetChildInteger(ns, "Quantity", item.QuantityAvailable);
         }
         else if (item.IsFixedPriceType)
         {
            item.ReserveMet = true;

            // The quantity rules match ToEbayItemFromShared: the sold count is taken from the item
            // or from SellingStatus and subtracted from Quantity, and the result is 0 when
            // Quantity is missing.
            XElement quantity = element.Element(ns + "Quantity");
            XElement soldQuantity = element.Element(ns + "QuantitySold");
            if(soldQuantity == null)
            {
               XElement sellingStatus = element.Element(ns + "SellingStatus");
               soldQuantity = sellingStatus != null ?
                     sellingStatus.Element(ns + "QuantitySold") : null;
            }
            if (quantity != null && soldQuantity != null)
            {
               item.QuantityAvailable = int.Parse(quantity.Value) - int.Parse(soldQuantity.Value);
            }
            else if(quantity != null && soldQuantity == null)
            {
               item.QuantityAvailable = int.Parse(quantity.Value);
            }
            else
            {
               item.QuantityAvailable = 0;
            }

            // LotSize becomes -1 when the element is missing.
            item.LotSize = element.GetChildInteger(ns + "LotSize", -1);
            item = ModelBuilder.FromSharedVariation(element, item);
         }

         //Seller
         var sellerAEs = from itemContent in element.Descendants(ns + "Seller")
                         select itemContent;

         // As in ToEbayItemFromShared, the first Seller in the subtree gives a fresh user object,
         // and business details are rebuilt from the whole item element.
         if (sellerAEs != null)
         {
            XElement sellerAE = sellerAEs.FirstOrDefault();
            if (sellerAE != null)
            {
               item.Seller = ModelBuilder.ToEbayUser(sellerAE, null);
               item.VatStatus = sellerAE.GetChildString(ns + "VATStatus").ToVATStatusCodeType();
            }

            item.BusinessSellerDetails = ModelBuilder.ToBusinessSeller(element, item.BusinessSellerDetails);
         }

         return item;
      }

      /// <summary>
      /// Reads the item description, replacing typographic apostrophes with plain ones.
      /// </summary>
      /// <param name="element">XElement presenting the Item</param>
      /// <returns>Description text or null</returns>
      public static string ToItemDescription(XElement element)
      {
         // Only a direct Description child is read. Its full text is returned with XML entities
         // already decoded, and null means the element was absent.
         XNamespace ns = EbayConstants.BaseResultServiceNamespace;

         string result = null;

         XElement descriptionNode = element.Element(ns + "Description");
         if (descriptionNode != null)
         {
            result = descriptionNode.Value;
            // Only the right single quotation mark character is replaced; left quotation marks and
            // double quotes stay as they are.
            result = result.Replace('’', '\'');
         }

         return result;
      }
   }
}
