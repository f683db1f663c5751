/*
 * Describes one sale of an item to a buyer: payment status and times, buyer, quantity, price
 * amounts in the listing and converted currency, tax, shipping and formatted creation dates. Only
 * PaidStatus, PaidTime and the three transaction-price amounts raise change notifications from
 * their setters; the rest are plain auto-properties. The computed price properties pick the best
 * available amount and scale a unit price by QuantityPurchased, and the protected notify helpers
 * let derived code refresh bound views of these computed values, which have no setters of their
 * own.
 */
using eBay.Common.eBay.Utilities;
using eBay.Common.Shared.Models;
using System;

namespace eBay.Common.eBay.API.Models
{
    /// <summary>
    /// Transaction info needed for GetItemTransactions
    /// </summary>
    public class ItemTransaction : BindableBase
    {
        /// <summary>
        /// Starts as NotPaid until a value is set; IsRefunded reads this field through PaidStatus.
        /// </summary>
        private PaidStatusType _paidStatus = PaidStatusType.NotPaid;
        public PaidStatusType PaidStatus
        {
            get { return _paidStatus; }
            set { SetProperty(ref _paidStatus, value); }
        }

        public String TransactionId { get; set; }

        public DateTime? CreatedDate { get; set; }

        private DateTime? _paidTime = null;
        public DateTime? PaidTime
        {
            get { return _paidTime; }
            set { SetProperty(ref _paidTime, value); }
        }
        public Boolean BestOfferSale { get; set; }

        public Boolean FeedbackLeft { get; set; }

        public int QuantityPurchased { get; set; }

        public EbayUser Buyer { get; set; }

        public AmountType TotalPrice { get; set; }

        public AmountType AmountPaid { get; set; }

        public AmountType ConvertedAmountPaid { get; set; }

        private AmountType _transactionPrice;
        public AmountType TransactionPrice
        {
            get { return _transactionPrice; }
            set { SetProperty(ref _transactionPrice, value); } 
        }

        private AmountType _convertedTransactionPrice;
        public AmountType ConvertedTransactionPrice
        {
            get { return _convertedTransactionPrice; }
            set { SetProperty(ref _convertedTransactionPrice, value); }
        }

        // This is the amount paid by the buyer
        private AmountType _totalTransactionPrice;
        public AmountType TotalTransactionPrice
        {
            get { return _totalTransactionPrice; }
            set { SetProperty(ref _totalTransactionPrice, value); }
        }

        // Sales tax
        public AmountType SalesTax { get; set; }


        public AmountType ShippingCost { get; set; }

        public DateTime? ShippedTime { get; set; }

        public String ShippingService { get; set; }

        public Boolean IsLocalPickup { get; set; }

        public Boolean IsThirdPartyCheckout { get; set; }


        /// <summary>
        /// Prefers TotalTransactionPrice when it has a non-zero value; otherwise multiplies
        /// TransactionPrice by QuantityPurchased and rounds to two decimals, so 4.99 with quantity
        /// 3 gives 14.97. Returns null when neither amount is non-zero, and returns the stored
        /// object itself when no multiplication is needed.
        /// </summary>
        public AmountType TotalItemPriceForQuantity
        {
            get
            {
                AmountType price = null;
                if (AmountType.HasNonZeroValue(TotalTransactionPrice))
                {
                    price = TotalTransactionPrice;
                }
                else if (AmountType.HasNonZeroValue(TransactionPrice))
                {
                    // Calculate for quantiy
                    if (QuantityPurchased > 1)
                    {
                        // The product is set on a new AmountType built from TransactionPrice
                        // rather than on TransactionPrice itself, so the stored per-unit amount
                        // stays as it was.
                        price = new AmountType(TransactionPrice);
                        price.Value = Math.Round((price.Value * QuantityPurchased), 2);
                    }
                    else
                    {
                        price = TransactionPrice;
                    }
                } 
                return price;
            }
        }

        /// <summary>
        /// Converted counterpart with no total fallback: only ConvertedTransactionPrice is used,
        /// scaled the same way, and the result is null when it has no non-zero value.
        /// </summary>
        public AmountType ConvertedTotalItemPriceForQuantity
        {
            get
            {
                AmountType price = null;
                if (AmountType.HasNonZeroValue(ConvertedTransactionPrice))
                {
                    // Calculate for quantiy
                    if (QuantityPurchased > 1)
                    {
                        price = new AmountType(ConvertedTransactionPrice);
                        price.Value = Math.Round((price.Value * QuantityPurchased), 2);
                    }
                    else
                    {
                        price = ConvertedTransactionPrice;
                    }
                }
                return price;
            }
        }

        public Boolean IsShipped
        {
            get
            {
                // Shipped means only that a ShippedTime is present; no other field is checked.
                return ShippedTime != null;
            }
        }

        public Boolean IsRefunded
        {
            get
            {
                return this.PaidStatus == PaidStatusType.Refunded;
            }
        }

        public String CreatedDateFormattedShortest
        {
            get
            {
                // Each formatted date is null when CreatedDate is unset, instead of formatting a
                // default date.
                return CreatedDate != null ? CreatedDate.Value.EbayToShortestLocalDate() : null;
            }
        }

        public String CreatedDateFormattedShort
        {
            get
            {
                return CreatedDate != null ? CreatedDate.Value.EbayToShortLocalDate() : null;
            }
        }

        public String CreatedDateFormattedLong
        {
            get
            {
                return CreatedDate != null ? CreatedDate.Value.EbayToLongLocalDateTime() : null;
            }
        }

        /// <summary>
        /// Raises notifications for the computed total as well as its inputs, since
        /// TotalItemPriceForQuantity has no setter that could raise one; the setters of the two
        /// inputs do not call this, so it has to be called after changing prices for the total to
        /// refresh.
        /// </summary>
        protected void NotifyPriceProperties()
        {
            OnPropertyChanged("TransactionPrice");
            OnPropertyChanged("TotalTransactionPrice");
            OnPropertyChanged("TotalItemPriceForQuantity");
        }

        /// <summary>
        /// Same for the converted amounts; there is no converted total price here, so only two
        /// names are raised.
        /// </summary>
        protected void NotifyConvertedPriceProperties()
        {
            OnPropertyChanged("ConvertedTransactionPrice");
            OnPropertyChanged("ConvertedTotalItemPriceForQuantity");
        }
    }
}
