/*
 * A bindable listing model for My eBay lists, holding price, bid, shipping, timing, transaction
 * and seller data and raising property-change notifications through its BindableBase base. Most
 * status flags are computed on each read from three inputs: ListingType decides the listing kind,
 * while TimeLeft and Transaction decide whether it is active or ended. The "…Active" flags combine
 * a kind check with IsActive. Because these flags have no backing fields, the TimeLeft,
 * Transaction, ShippingType, ListingStartTime and ListingEndTime setters raise the dependent
 * property names themselves. User-relative flags compare names with
 * EbaySettings.Instance.UserName, ignoring case, and GetTimeLeftString turns TimeLeft into display
 * text by size bucket.
 */
using eBay.Common.eBay.DataManagers;
using eBay.Common.eBay.Resources;
using eBay.Common.eBay.Utilities;
using eBay.Common.Shared.Models;
using System;
using System.Collections.Generic;

namespace eBay.Common.eBay.API.Models
{
    /// <summary>
    /// Derived classes can override UserIsBidding (through GetUserIsBidding),
    /// NotifyBuyableProperties and IsPaidFor, and can read and write the protected backing fields
    /// directly, which raises no notification.
    /// </summary>
    public class MyEbayItem : BindableBase
    {
        protected ItemOriginType _itemOrigin;
        protected string _title;
        private string _thumbPictureUrlHighRes;
        protected AmountType _currentPrice;
        protected AmountType _convertedCurrentPrice;
        protected AmountType _buyItNowPrice;
        protected AmountType _convertedBuyItNowPrice;
        protected int _bidCount;
        protected AmountType _maxBid;
        protected AmountType _convertedMaxBid;
        protected bool _reserveMet;
        protected EbayUser _highBidder;

        protected ShippingTypes _shippingType;
        /// <summary>
        /// Defaults to TimeSpan.Zero, so a freshly built item reads as ended (IsEnded true,
        /// IsActive false) until TimeLeft is set to a positive span.
        /// </summary>
        protected TimeSpan _timeLeft;
        protected DateTime? _listingEndTime;
        protected DateTime? _listingStartTime;

        /// <summary>
        /// A null transaction and a transaction with an empty TransactionId both count as "no
        /// transaction" through HasTransaction.
        /// </summary>
        protected ItemTransaction _transaction;
        protected bool _isPartOfOrder;

        protected EbayUser _seller;
        protected bool _userIsSeller;

        public String Id { get; set; }

        public EbaySiteId SiteId { get; set; }

        /// <summary>
        /// An auto-property with no notification, yet every kind flag (IsAuctionType,
        /// IsFixedPriceType, IsViewOnlyType, IsAdType) reads it, so changing it after binding does
        /// not refresh those flags.
        /// </summary>
        public ListingType ListingType { get; set; }

        public ItemOriginType ItemOrigin
        {
            get { return _itemOrigin; }
            set { SetProperty(ref _itemOrigin, value); }
        }

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        public string ThumbPictureUrl { get; set; }
        public string ThumbPictureUrlHighRes
        {
            get { return _thumbPictureUrlHighRes; }
            set { SetProperty(ref _thumbPictureUrlHighRes, value); }
        }

        public AmountType CurrentPrice
        {
            get { return _currentPrice; }
            set { SetProperty(ref _currentPrice, value); }
        }

        public AmountType ConvertedCurrentPrice
        {
            get { return _convertedCurrentPrice; }
            set { SetProperty(ref _convertedCurrentPrice, value); }
        }

        /// <summary>
        /// Returns null when the converted price is missing or zero, or equals CurrentPrice. For
        /// example, a converted amount identical to the listing price gives null, so the UI shows a
        /// second price only when a real conversion exists.
        /// </summary>
        public string ConvertedCurrentPriceFormatted
        {
            get
            {
                if (AmountType.HasNonZeroValue(ConvertedCurrentPrice) && !ConvertedCurrentPrice.Equals(CurrentPrice))
                {
                    return ConvertedCurrentPrice.FormattedLong;
                }
                return null;
            }
        }

        public AmountType BuyItNowPrice
        {
            get { return _buyItNowPrice; }
            set { SetProperty(ref _buyItNowPrice, value); }
        }

        public AmountType ConvertedBuyItNowPrice
        {
            get { return _convertedBuyItNowPrice; }
            set { SetProperty(ref _convertedBuyItNowPrice, value); }
        }

        /// <summary>
        /// Same rule as ConvertedCurrentPriceFormatted, applied to the Buy It Now pair.
        /// </summary>
        public string ConvertedBuyItNowPriceFormatted
        {
            get
            {
                if (AmountType.HasNonZeroValue(ConvertedBuyItNowPrice) && !ConvertedBuyItNowPrice.Equals(BuyItNowPrice))
                {
                    return ConvertedBuyItNowPrice.FormattedLong;
                }
                return null;
            }
        }

        //Use this property to determine if ItemOrigin.Bids is of ListingType.FixedPrice.
        //ListingType is set during the BIN and Bid API calls.
        public bool IsFixedPriceType
        {
            get
            {
                // Both FixedPriceItem and PersonalOffer count as fixed price, so personal offers
                // take the fixed-price buy path.
                return ListingType == ListingType.FixedPriceItem || ListingType == ListingType.PersonalOffer;
            }
        }

        public bool IsFixedPriceActive
        {
            get
            {
                return IsFixedPriceType && IsActive;
            }
        }

        //Use this property to determine if ItemOrigin.Bids is of ListingType.Auction.
        //ListingType is set during the BIN and Bid API calls.
        public bool IsAuctionType
        {
            get
            {
                // Only ListingType.Chinese counts as an auction. Any other type falls through to
                // fixed price or view-only.
                return ListingType == ListingType.Chinese;
            }
        }

        //Use this property to determine if auction item has a BIN.
        //ListingType is set during the BIN and Bid API calls.
        public bool IsAuctionWithBIN
        {
            get
            {
                // Buy It Now is offered only on an auction with a non-zero BIN price and no bids.
                // With a BIN of 50 and BidCount 0 this is true, and after the first bid (BidCount
                // 1) it is false. The BidCount setter does not raise this name.
                return IsAuctionType && AmountType.HasNonZeroValue(BuyItNowPrice) && BidCount < 1;
            }
        }

        public bool IsAuctionActive
        {
            get
            {
                return IsAuctionType && IsActive;
            }
        }

        public bool IsAuctionWithBINActive
        {
            get
            {
                return IsAuctionWithBIN && IsActive;
            }
        }

        public int BidCount
        {
            get { return _bidCount; }
            set { SetProperty(ref _bidCount, value); }
        }

        public AmountType MaxBid
        {
            get { return _maxBid; }
            set { SetProperty(ref _maxBid, value); }
        }

        public AmountType ConvertedMaxBid
        {
            get { return _convertedMaxBid; }
            set { SetProperty(ref _convertedMaxBid, value); }
        }

        public bool ReserveMet
        {
            get { return _reserveMet; }
            set { SetProperty(ref _reserveMet, value); }
        }

        public EbayUser HighBidder
        {
            get { return _highBidder; }
            set { SetProperty(ref _highBidder, value); }
        }

        public bool UserIsHighBidder
        {
            get
            {
                // False when there is no high bidder, or the bidder has no username. Otherwise the
                // names are compared case-insensitively, so "Bob" matches "bob".
                if (HighBidder != null && !String.IsNullOrEmpty(HighBidder.Username) && HighBidder.Username.Equals(EbaySettings.Instance.UserName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                return false;
            }
        }

        //allows subclasses to override
        public virtual bool UserIsBidding
        {
            // Delegates to the virtual GetUserIsBidding, so a subclass changes the rule without
            // redefining the property.
            get { return GetUserIsBidding(); }
        }

        #region BestOffer

        public AmountType BestOffer { get; set; }
        public BestOfferStatusType BestOfferStatus { get; set; }
        public int BestOfferSellerCount { get; set; }

        #endregion BestOffer

        //Use this property to determine if the item is neither an auction nor a fixed price listing,
        //i.e. it can only be viewed.
        public bool IsViewOnlyType
        {
            get
            {
                // Any type other than auction or fixed price is view-only, which includes the ad,
                // classified and lead-generation types tested by IsAdType.
                if (IsAuctionType || IsFixedPriceType)
                {
                    return false;
                }

                return true;
            }
        }

        public bool IsViewOnlyActive
        {
            get
            {
                return IsViewOnlyType && IsActive;
            }
        }

        public bool IsAdType
        {
            get
            {
                if (ListingType == ListingType.AdType || ListingType == ListingType.Classified || ListingType == ListingType.LeadGeneration)
                    return true;

                return false;
            }
        }

        public List<MyEbayShippingServiceOption> MyEbayShippingServiceOptions { get; set; }

        public ShippingTypes ShippingType
        {
            get { return _shippingType; }
            set
            {
                // IsFreightShipping and IsShippingCalculated are computed from ShippingType, so
                // they are raised here only when the value actually changes.
                if (_shippingType != value){
                    _shippingType = value;
                    OnPropertyChanged("ShippingType");
                    OnPropertyChanged("IsFreightShipping");
                    OnPropertyChanged("IsShippingCalculated");
                }
            }
        }

        public bool IsFreightShipping
        {
            get
            {
                return ShippingType == ShippingTypes.Freight;
            }
        }

        public bool IsShippingCalculated
        {
            get
            {
                // Counts as calculated when either the domestic or the international leg is
                // calculated, not only when both are.
                if (ShippingType == ShippingTypes.Calculated ||
                    ShippingType == ShippingTypes.CalculatedDomesticFlatInternational ||
                    ShippingType == ShippingTypes.FlatDomesticCalculatedInternational)
                    return true;
                else
                    return false;
            }
        }

        public TimeSpan TimeLeft
        {
            get { return _timeLeft; }
            set
            {
                if (_timeLeft != value)
                {
                    // The old state is captured before overwriting, so a change from ended to
                    // running (for example 0 to 5 minutes) still raises IsActive and the buyable
                    // flags. Testing only the new value would miss that transition.
                    bool wasEnded = _timeLeft.TotalSeconds <= 0;
                    _timeLeft = value;
                    OnPropertyChanged("TimeLeft");
                    // Dependent notifications are raised when the old or the new value is zero or
                    // negative. A change from positive to positive skips IsActive, IsEnded and the
                    // buyable flags, since they stay the same.
                    if (_timeLeft.TotalSeconds <= 0 || wasEnded)
                    {
                        OnPropertyChanged("IsActive");
                        OnPropertyChanged("IsEnded");
                        OnPropertyChanged("IsEndedNoTransaction");
                        NotifyBuyableProperties();
                    }
                }
            }
        }

        public bool IsActive
        {
            get
            {
                // A transaction ends the item's active state even if time is left, so a won or
                // sold item never shows buy actions.
                if (HasTransaction)
                {
                    return false;
                }

                return !IsEnded;
            }
        }

        public bool IsEnded
        {
            get
            {
                var ts = TimeLeft; //must enumerate and bind get TimeLeft
                // Zero and negative spans both count as ended, which also covers the default zero
                // value.
                if (TimeLeft.TotalSeconds <= 0)
                {
                    return true;
                }
                return false;
            }
        }

        public DateTime? ListingEndTime
        {
            get { return _listingEndTime; }
            set
            {
                if (_listingEndTime != value)
                {
                    _listingEndTime = value;
                    OnPropertyChanged("ListingEndTime");
                    OnPropertyChanged("ListingEndTimeFormattedLong");
                }
            }
        }

        /// <summary>
        /// Reads the backing field directly and returns null when no end time is set. It refreshes
        /// only through the ListingEndTime setter.
        /// </summary>
        public string ListingEndTimeFormattedLong
        {
            get
            {
                if (_listingEndTime.HasValue)
                {
                    return _listingEndTime.Value.EbayToLongLocalDateTime();
                }
                return null;
            }
        }

        public DateTime? ListingStartTime
        {
            get { return _listingStartTime; }
            set
            {
                if (_listingStartTime != value)
                {
                    _listingStartTime = value;
                    OnPropertyChanged("ListingStartTime");
                    OnPropertyChanged("IsScheduled");
                    OnPropertyChanged("ListingStartTimeFormattedShortest");
                    OnPropertyChanged("ListingStartTimeFormattedLong");
                }
            }
        }

        public string ListingStartTimeFormattedShortest
        {
            get
            {
                if (_listingStartTime.HasValue)
                {
                    // Uses the EbayToShortestLocalDate extension for a compact date. The Long
                    // variant below also includes the time.
                    return _listingStartTime.Value.EbayToShortestLocalDate();
                }
                return null;
            }
        }

        public string ListingStartTimeFormattedLong
        {
            get
            {
                if (_listingStartTime.HasValue)
                {
                    return _listingStartTime.Value.EbayToLongLocalDateTime();
                }
                return null;
            }
        }

        public bool IsScheduled
        {
            get
            {
                // Converts the start time to local time and compares it with TimeManager's current
                // local time. The result is evaluated on read and is raised only when
                // ListingStartTime changes, so a listing becoming live as time passes refreshes
                // only when it is read again.
                if (ListingStartTime != null) 
                {
                    if(ListingStartTime.Value.ToLocalTime() > TimeManager.Instance.GetEbayLocalTimeNow())
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public ItemTransaction Transaction
        {
            get { return _transaction; }
            set
            {
                // Replacing the transaction changes HasTransaction, which feeds IsActive,
                // IsEndedNoTransaction, IsWonOrSold and the buyable flags, so all those names are
                // raised together.
                if (_transaction != value)
                {
                    _transaction = value;
                    OnPropertyChanged("Transaction");
                    OnPropertyChanged("HasTransaction");
                    OnPropertyChanged("TransactionId");
                    OnPropertyChanged("IsActive");
                    OnPropertyChanged("IsEnded");
                    OnPropertyChanged("IsEndedNoTransaction");
                    OnPropertyChanged("IsWonOrSold");

                    NotifyBuyableProperties();
                }
            }
        }

        public bool IsPartOfOrder
        {
            get { return _isPartOfOrder; }
            set { SetProperty(ref _isPartOfOrder, value); }
        }

        public bool HasTransaction
        {
            // Both a non-null transaction and a non-empty TransactionId are required.
            // TransactionId, IsActive, IsWonOrSold, IsEndedNoTransaction and IsFeedbackLeft all
            // depend on this test.
            get { return Transaction != null && !String.IsNullOrEmpty(Transaction.TransactionId); }
        }

        public string TransactionId
        {
            get
            {
                if (!HasTransaction)
                {
                    return null;
                }
                return Transaction.TransactionId;
            }
        }

        public bool IsWonOrSold
        {
            get
            {
                // Equals HasTransaction regardless of whether the current user is the buyer or the
                // seller.
                return HasTransaction; 
            }
        }

        public bool IsEndedNoTransaction
        {
            // True only for an item whose time ran out with no transaction, for example an auction
            // that closed unsold.
            get { return IsEnded && !HasTransaction; }
        }

        public bool IsFeedbackLeft
        {
            get
            {
                if (HasTransaction)
                {
                    // The flag on the transaction is checked first. Only when it is false is
                    // MyEbayBaseManager.IsFeedbackLeft asked, using the item Id and the
                    // transaction id.
                    if (Transaction.FeedbackLeft)
                        return true;
                    else
                        return MyEbayBaseManager.IsFeedbackLeft(Id, Transaction.TransactionId);
                }
                return false;
            }
        }

        public EbayUser Seller
        {
            get { return _seller; }
            set
            {
                if (_seller != value)
                {
                    _seller = value;
                    OnPropertyChanged("Seller");
                    // UserIsSeller is recomputed only when Seller changes. It is false for a null
                    // seller or an empty stored user name, and the comparison ignores case. A
                    // later change of the signed-in user name does not update it.
                    bool userIsSeller = false;
                    if(_seller != null)
                    {
                        string username = EbaySettings.Instance.UserName;
                        if (!String.IsNullOrEmpty(username) && username.Equals(_seller.Username, StringComparison.OrdinalIgnoreCase))
                        {
                            userIsSeller = true;
                        }
                    }
                    UserIsSeller = userIsSeller;
                }
            }
        }

        public bool UserIsSeller
        {
            get { return _userIsSeller; }
            set { SetProperty(ref _userIsSeller, value); }
        }

        protected int _watchCount;
        public int WatchCount
        {
            get { return _watchCount; }
            set { SetProperty(ref _watchCount, value); }
        }

        protected int _viewCount;
        public int ViewCount
        {
            get { return _viewCount; }
            set { SetProperty(ref _viewCount, value); }
        }

        public MyEbayItem()
        {
            // Starts with SiteId Unknown. All other state keeps its defaults, including a zero
            // TimeLeft, which reads as ended.
            SiteId = EbaySiteId.Unknown;
        }

        /// <summary>
        /// Called from the TimeLeft and Transaction setters, because these flags all include
        /// IsActive. It is virtual so subclasses can raise extra names.
        /// </summary>
        protected virtual void NotifyBuyableProperties()
        {
            OnPropertyChanged("IsAuctionActive");
            OnPropertyChanged("IsAuctionWithBINActive");
            OnPropertyChanged("IsFixedPriceActive");
            OnPropertyChanged("IsViewOnlyActive");
            OnPropertyChanged("IsWonOrSold");
        }

        protected virtual bool GetUserIsBidding()
        {
            // In the base rule the user is bidding only when the item came from the active-bids
            // list (ItemOriginType.BuyingActiveBid).
            return ItemOrigin == ItemOriginType.BuyingActiveBid;
        }

        /// <summary>
        /// Returns false without a transaction. Otherwise the item counts as paid only when
        /// PaidStatusUtil maps the transaction's detailed status to the generic Paid value.
        /// </summary>
        public virtual bool IsPaidFor()
        {
            if (Transaction != null)
            {
                if (PaidStatusType.None != Transaction.PaidStatus ||
                    PaidStatusType.Refunded != Transaction.PaidStatus)
                {
                    if (PaidStatusGenericType.Paid == PaidStatusUtil.GetPaidGenericStatusByStatus(Transaction.PaidStatus))
                    {
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Branch order decides the result. Half listings and spans over 31,536,000 seconds (365
        /// days) give null first, then inactive items give the ended text, and only then are the
        /// size buckets checked. With detailed set to true, a 45-second span gives the seconds
        /// format with 45, and without it the less-than-a-minute text.
        /// </summary>
        public string GetTimeLeftString(bool detailed)
        {
            string retVal = null;

            // TimeLeft is read once into a local, so every branch below tests the same value.
            TimeSpan timeLeft = this.TimeLeft;

            if (ListingType == ListingType.Half || timeLeft.TotalSeconds > (60 * 60 * 24 * 365))
                retVal = null;  // we don't have an indefinite time left for Half
                               // if timeLeft is more than a year, this is probably bad data, so we'll display nothing
            else if (!IsActive)
                retVal = CommonStrings.TimeLeftEnded;
            else if (timeLeft.TotalSeconds <= 0)
                retVal = CommonStrings.TimeLeftEnded;
            else if (timeLeft.TotalMinutes < 1)
            {
                // depending on whether the user prefers detailed or concise time left,
                // return results in seconds or "1m"
                if (detailed)
                    retVal = string.Format(CommonStrings.TimeLeftSeconds, timeLeft.Seconds);
                else
                    retVal = CommonStrings.TimeLeftLessThanMinute;
            }
            else if (timeLeft.TotalHours < 1)
            {
                // depending on whether the user prefers detailed or concise time left,
                // return results in minutes and seconds or in minutes only
                if (detailed)
                    retVal = string.Format(CommonStrings.TimeLeftMinutesSeconds, timeLeft.Minutes, timeLeft.Seconds);
                else
                    retVal = string.Format(CommonStrings.TimeLeftMinutes, timeLeft.Minutes);
            }
            else if (timeLeft.TotalDays < 1)
            {
                // Zero minutes drops the minutes part. For example, 2 h 0 m 45 s gives the
                // hours-only text with 2. From one day up, only days and hours are shown, so 1 d 0
                // h 30 m gives the days-only text with 1.
                if (timeLeft.Minutes > 0)
                    retVal = string.Format(CommonStrings.TimeLeftHoursMinutes, timeLeft.Hours, timeLeft.Minutes);
                else
                    retVal = string.Format(CommonStrings.TimeLeftHoursOnly, timeLeft.Hours);
            }
            else if (timeLeft.Hours > 0)
                retVal = string.Format(CommonStrings.TimeLeftDaysHours, timeLeft.Days, timeLeft.Hours);
            else
                retVal = string.Format(CommonStrings.TimeLeftDaysOnly, timeLeft.Days);

            return retVal;
        }
    }
}
