/*
 * Holds one deal-finder result. Prices are kept both as AmountType values and as separately stored
 * formatted strings, and nothing here keeps the two in sync.
 */
using System;

namespace eBay.Common.eBay.API.Models.Deals
{
        public class DealFinderItem
        {
                public string Id { get; set; }

                /// <summary>
                /// ItemOrigin can be set only inside this class or a subclass; the constructor sets
                /// it to Deals.
                /// </summary>
                public ItemOriginType ItemOrigin { get; protected set; }

                public string ItemName { get; set; }

                public string ProductName { get; set; }

                public string ClippedName { get; set; }

                public string ProductImageURL { get; set; }

                public string GalleryURL { get; set; }

                public AmountType CurrentPrice { get; set; }

                public string CurrentPriceFormatted { get; set; }

                public AmountType MerchantPrice { get; set; }

                public string MerchantPriceFormatted { get; set; }

                public TimeSpan TimeLeft { get; set; }

                public bool HasShipping { get; set; }

                public bool HasFreeShipping { get; set; }

                public AmountType ShippingCost { get; set; }

                public int QuantityAvailable { get; set; }

                public string DisplayQuantity { get; set; }

                public bool IsTopRatedSeller { get; set; }

                public double PositiveFeedbackPercent { get; set; }

                /// <summary>
                /// PercentOff and PercentOffLabel are likewise independent; the label is not
                /// computed from the number.
                /// </summary>
                public double PercentOff { get; set; }

                public string PercentOffLabel { get; set; }

                public int Score { get; set; }

                public string MerchantName { get; set; }

                public DealFinderItem()
                {
                        ItemOrigin = ItemOriginType.Deals;
                }
        }
}
