/*
 * Defines deal listings and the collections that group them. DealItem is one deal tagged with its
 * origin, and DealSection is a titled list of such deals. DealFinderSection is an observable
 * collection of deal-finder items labeled by a key.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace eBay.Common.eBay.API.Models.Deals
{
        public class DealItem
        {
                public string ItemId { get; set; }

                public ItemOriginType ItemOrigin { get; protected set; }

                public string Title { get; set; }

                public bool IsDealBlast { get; set; }

                public string SearchImage { get; set; }

                public string ThumbImage { get; set; }

                public string SavingsRate { get; set; }

                public AmountType MSRP { get; set; }

                public AmountType CurrentPrice { get; set; }

                public int QuantityAvailable { get; set; }

                public bool HasFreeShipping { get; set; }

                public AmountType ShippingCost { get; set; }

                /// <summary>
                /// The origin must be supplied at construction; after that only a subclass can
                /// change it.
                /// </summary>
                public DealItem(ItemOriginType inType)
                {
                        ItemOrigin = inType;
                }
        }

        public class DealSection : List<DealItem>
        {
                public string SectionId { get; set; }

                public string Title { get; set; }

                /// <summary>
                /// True only when SectionId is exactly "0" by ordinal comparison; null, empty or
                /// "00" give false.
                /// </summary>
                public bool IsDailyDeal => !String.IsNullOrEmpty(SectionId) && SectionId.Equals("0");

                public DealSection(string inSectionId, string inTitle)
                {
                        SectionId = inSectionId;
                        Title = inTitle;
                }
        }

        /// <summary>
        /// As an ObservableCollection, it raises collection-change events when items are added or
        /// removed, unlike DealSection's plain List.
        /// </summary>
        public class DealFinderSection : ObservableCollection<DealFinderItem>
        {
                public string Key { get; set; }

                public DealFinderSection(string key)
                {
                        Key = key;
                }
        }
}
