/*
 * Models one listing for display and purchase, extending MyEbayItem with price, variation,
 * shipping, tax, best offer, VAT and payment data. From that data it works out which buyer actions
 * are open: bidding, Buy It Now, fixed price for one or several units, and making or answering an
 * offer. For a listing already bought it also works out whether PayPal payment is possible and, if
 * not, which message explains why. Most setters go through SetProperty. Setters whose value feeds
 * a derived property compare the value themselves and raise each dependent property name as a
 * string, so any new derived property must have its name added to the setters it reads. Whenever
 * CurrentVariation is set, its start price and quantity take the place of the item-level price and
 * quantity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using eBay.Common.eBay.API.Models.Deals;
using eBay.Common.eBay.API.Models.Finding;
using eBay.Common.eBay.Resources;
using eBay.Common.eBay.DataManagers;
using eBay.Common.eBay.Utilities;

namespace eBay.Common.eBay.API.Models
{
    public class EbayItem : MyEbayItem
    {
        private List<string> _pictureUrls;

        private double _soldPrice;

        /// <summary>
        /// Nullable. Null or a value of zero or less means IsExpiredMotorsDeposit applies no
        /// deadline; a positive value is a number of hours counted from the transaction's creation
        /// date.
        /// </summary>
        private int? _hoursToDeposit;

        private string _currencyId;

        private string _paymentMethods;

        private double _bestOfferAutoAcceptPrice;

        private double _minimumBestOfferPrice;

        private Boolean _autoPay;

        private Boolean _thirdPartyCheckout;

        private AmountType _bidIncrement;

        private AmountType _minimumToBid;

        /// <summary>
        /// Null means the listing did not report Buy It Now availability. IsBuyableBidBuyItNow
        /// blocks only on an explicit false and otherwise relies on BuyItNowPrice being non-zero.
        /// </summary>
        private Boolean? _buyItNowAvailable;

        private string _condition;

        private int _conditionId;

        private string _location;

        private string _postalCode;

        private Boolean _hasShipping;

        private List<ShippingServiceOption> _shippingServiceOptions;

        private List<ShippingServiceOption> _internationalShippingServiceOptions;

        private Boolean _hasCalculatedShippingDiscount;

        private Boolean _hasFlatShippingDiscount;

        private Boolean _hasPromotionalShippingDiscount;

        private Boolean _hasInternationalPromotionalShippingDiscount;

        private LocalPickup _localPickup;

        private Boolean _isBuyerResponsibleForShipping;

        private AmountType _shippingCost;

        private AmountType _convertedShippingCost;

        private ShippingLocationSet _shipToLocations;

        private ShippingLocationSet _excludeShipToLocations;

        private string _shippingService;

        private Boolean _noShippingOptionsForBuyerCountry;

        private Boolean _eMCEnabled;

        private int _handlingTime;

        private ReturnPolicy _returnPolicy;

        private int _quantityAvailable;

        private AmountType _msrp;

        private string _savingsRate;

        private NameValuesList _itemSpecifics;

        private string _description;

        private Variation _currentVariation;

        private ItemTax _salesTax;

        private List<ItemTax> _taxTable;

        /// <summary>
        /// CurrentBestOffer returns this field only while _bestOffers is null. Once a BestOffers
        /// set is assigned, that set's own current offer hides whatever was stored here.
        /// </summary>
        private BestOffer _currentBestOffer;

        private Boolean _bestOfferEnabled;

        /// <summary>
        /// BestOfferCount returns this stored count unless the user is the seller and a BestOffers
        /// set is present; in that case the set's AllOffers count is used instead.
        /// </summary>
        private int _bestOfferCount;

        private BestOffers _bestOffers;

        private BusinessSeller _businessSellerDetails;

        private string _sellerVacationNote;

        private VatStatusCodeType _vatStatus;

        private Boolean _isPaymentIntermediationRequired;

        private AmountType _rewardsAmount;

        public string SubTitle { get; set; }

        /// <summary>
        /// Returns the first entry of PictureUrls, so the front insertion done by AddPictureUrl
        /// decides which picture is primary. Returns null when the list is null or empty.
        /// </summary>
        public string PictureUrl
        {
            get
            {
                if (PictureUrls != null && PictureUrls.Count > 0)
                {
                    return PictureUrls[0];
                }

                return null;
            }
        }

        public List<string> PictureUrls
        {
            get
            {
                return _pictureUrls;
            }

            set
            {
                SetProperty(ref _pictureUrls, value);
            }
        }

        public double MinimumBestOfferPrice
        {
            get
            {
                return _minimumBestOfferPrice;
            }

            set
            {
                SetProperty(ref _minimumBestOfferPrice, value);
            }
        }

        public double BestOfferAutoAcceptPrice
        {
            get
            {
                return _bestOfferAutoAcceptPrice;
            }

            set
            {
                SetProperty(ref _bestOfferAutoAcceptPrice, value);
            }
        }

        public double SoldPrice
        {
            get
            {
                return _soldPrice;
            }

            set
            {
                SetProperty(ref _soldPrice, value);
            }
        }

        public String CurrencyId
        {
            get
            {
                return _currencyId;
            }

            set
            {
                SetProperty(ref _currencyId, value);
            }
        }

        public String PaymentMethods
        {
            get
            {
                return _paymentMethods;
            }

            set
            {
                SetProperty(ref _paymentMethods, value);
            }
        }

        /// <summary>
        /// Returns the Buy It Now price when the auction currently allows Buy It Now for this user.
        /// Otherwise it returns the selected variation's start price, or CurrentPrice when no
        /// variation is selected. PricePerUnitString builds on this value.
        /// </summary>
        public AmountType BuyItNowOrFixedPrice
        {
            get
            {
                if (IsBuyableBidBuyItNow)
                {
                    return BuyItNowPrice;
                }

                return CurrentVariation != null ? CurrentVariation.StartPrice : CurrentPrice;
            }
        }

        /// <summary>
        /// Returns the selected variation's start price, or the item-level CurrentPrice when no
        /// variation is selected. Unlike BuyItNowOrFixedPrice it never looks at auction Buy It Now
        /// pricing.
        /// </summary>
        public AmountType FixedPrice
        {
            get
            {
                return CurrentVariation != null ? CurrentVariation.StartPrice : CurrentPrice;
            }
        }

        public AmountType ConvertedFixedPrice
        {
            get
            {
                // A selected variation supplies FixedPrice from its own StartPrice, and no
                // converted counterpart is read for it. The converted price is therefore
                // suppressed rather than shown beside the wrong amount.
                if (CurrentVariation != null)
                {
                    return null;
                }                

                // only return converted price if it is not the same as the seller's original price
                return AmountType.HasNonZeroValue(ConvertedCurrentPrice) && !ConvertedCurrentPrice.Equals(CurrentPrice) ? ConvertedCurrentPrice : null;
            }
        }

        /// <summary>
        /// Gives the display text for the price. A listing with variations but none selected shows
        /// a range such as "low - high", taken from LowestVariationPrice and HighestVariationPrice.
        /// When both ends are equal, or either is zero or missing, it falls back to FixedPrice,
        /// which here is CurrentPrice. A zero or missing price gives null rather than an empty
        /// string.
        /// </summary>
        public string FixedOrVariationPrice
        {
            get
            {
                if (Variations != null && CurrentVariation == null)
                {
                    // return a string with min and max prices
                    var highestPrice = HighestVariationPrice;
                    var lowestPrice = LowestVariationPrice;
                    if (AmountType.HasNonZeroValue(lowestPrice) && AmountType.HasNonZeroValue(highestPrice) && !lowestPrice.Equals(highestPrice))
                    {
                        // The low end uses FormattedLong, while the high end is the raw numeric
                        // value in the "N" standard format: 12 becomes "12.00" with culture
                        // grouping and no currency text.
                        return String.Format("{0} - {1}", lowestPrice.FormattedLong, highestPrice.Value.ToString("N"));
                    }
                }

                var fixedPrice = FixedPrice;

                return AmountType.HasNonZeroValue(fixedPrice) ? fixedPrice.FormattedLong : null;
            }
        }

        public string ConvertedFixedOrVariationPrice
        {
            get
            {
                // When the item shows a price range (variations present, none selected), there is
                // no single converted amount, so null is returned. This keeps the converted line
                // consistent with FixedOrVariationPrice.
                if (Variations != null && CurrentVariation == null)
                {
                    return null;
                }

                var convertedFixedPrice = ConvertedFixedPrice;

                return AmountType.HasNonZeroValue(convertedFixedPrice) ? convertedFixedPrice.FormattedLong : null;
            }
        }

        /// <summary>
        /// The variation check is applied: a multi-variation listing is not buyable until the user
        /// picks a variation.
        /// </summary>
        public Boolean IsBuyableFixedPrice
        {
            get
            {
                return IsBuyableFixedPriceCheck(false);
            }
        }

        /// <summary>
        /// Same test as IsBuyableFixedPrice but ignores whether a variation is selected. It suits
        /// callers that only need to know whether the listing as a whole can be bought at a fixed
        /// price.
        /// </summary>
        public Boolean IsBuyableFixedPriceSkipVariation
        {
            get
            {
                return IsBuyableFixedPriceCheck(true);
            }
        }

        /// <summary>
        /// Runs the same chain as IsBuyableFixedPriceCheck with the variation check always applied.
        /// It requires at least two units, so it answers whether a quantity choice makes sense.
        /// Example: with CurrentQuantityAvailable at 1, IsBuyableFixedPrice can be true while this
        /// is false.
        /// </summary>
        public Boolean IsBuyableFixedPriceMulti
        {
            get
            {
                if (!IsFixedPriceType)
                {
                    return false;
                }

                if (!IsBuyableItem)
                {
                    return false;
                }

                if (Variations != null && CurrentVariation == null)
                {
                    return false;
                }

                // Quantity is read through CurrentQuantityAvailable, so a selected variation's
                // stock is used instead of the item-level stock.
                if (CurrentQuantityAvailable < 2)
                {
                    return false;
                }

                // A listing flagged AutoPay can only be bought when immediate PayPal payment is
                // usable for this buyer; see GetIsPayPalAutoPayEnabled for the conditions.
                if (AutoPay && !GetIsPayPalAutoPayEnabled())
                {
                    return false;
                }

                if (!String.IsNullOrEmpty(GetNotBuyableReason()))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The checks run from cheapest to most expensive, and the first failing one returns false.
        /// GetNotBuyableReason is evaluated last; it repeats the AutoPay test and also rejects ad,
        /// classified, lead generation and Half listings.
        /// </summary>
        private Boolean IsBuyableFixedPriceCheck(Boolean skipVariation)
        {
            if (!IsFixedPriceType)
            {
                return false;
            }

            if (!IsBuyableItem)
            {
                return false;
            }

            // When skipVariation is false, a listing with a Variations list but no
            // CurrentVariation is refused, because neither price nor quantity is settled yet.
            if (!skipVariation && Variations != null && CurrentVariation == null)
            {
                return false;
            }

            if (CurrentQuantityAvailable < 1)
            {
                return false;
            }

            if (AutoPay && !GetIsPayPalAutoPayEnabled())
            {
                return false;
            }

            if (!String.IsNullOrEmpty(GetNotBuyableReason()))
            {
                return false;
            }

            return true;
        }

        public Boolean AutoPay
        {
            get
            {
                return _autoPay;
            }

            set
            {
                SetProperty(ref _autoPay, value);
            }
        }

        public Boolean ThirdPartyCheckout
        {
            get
            {
                return _thirdPartyCheckout;
            }

            set
            {
                SetProperty(ref _thirdPartyCheckout, value);
            }
        }

        /// <summary>
        /// Bidding needs only an active auction that this user neither sold nor already won, plus
        /// no blocking reason. Quantity and price are not examined.
        /// </summary>
        public Boolean IsBuyableBid
        {
            get
            {
                if (!IsAuctionType)
                {
                    return false;
                }

                if (!IsBuyableItem)
                {
                    return false;
                }

                if (!String.IsNullOrEmpty(GetNotBuyableReason()))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Buy It Now on an auction needs availability not explicitly false, a non-zero
        /// BuyItNowPrice and no blocking reason. BuyItNowOrFixedPrice uses this to choose which
        /// price to show.
        /// </summary>
        public Boolean IsBuyableBidBuyItNow
        {
            get
            {
                if (!IsAuctionType)
                {
                    return false;
                }

                if (!IsBuyableItem)
                {
                    return false;
                }

                // Null availability is treated as "not known" and passes, leaving the price check
                // below to decide.
                if (BuyItNowAvailable != null)
                {
                    if (!BuyItNowAvailable.Value)
                    {
                        return false;
                    }
                }

                // HasNonZeroValue rejects both a null amount and a zero amount, so a listing with
                // no BIN price never offers Buy It Now.
                if (!AmountType.HasNonZeroValue(BuyItNowPrice))
                {
                    return false;
                }

                if (!String.IsNullOrEmpty(GetNotBuyableReason()))
                {
                    return false;
                }

                return true;
            }
        }

        public Boolean UserIsWinning
        {
            get
            {
                // True only for an active listing that the user did not sell and that has no
                // transaction, where the high bidder's username matches the signed-in user name.
                // The name comparison ignores case under the current culture.
                if (!UserIsSeller && !HasTransaction && HighBidder != null && HighBidder.Username.Equals(EbaySettings.Instance.UserName, StringComparison.CurrentCultureIgnoreCase) && IsActive)
                {
                    return true;
                }

                return false;
            }
        }

        public Boolean? BuyItNowAvailable
        {
            get
            {
                return _buyItNowAvailable;
            }

            set
            {
                // Besides itself, it raises the auction Buy It Now flags and both bid flags.
                // IsBuyableBid is raised too, although it does not read this value.
                if (_buyItNowAvailable != value)
                {
                    _buyItNowAvailable = value;
                    OnPropertyChanged("BuyItNowAvailable");
                    OnPropertyChanged("IsAuctionWithBIN");
                    OnPropertyChanged("IsAuctionWithBINActive");
                    OnPropertyChanged("IsBuyableBid");
                    OnPropertyChanged("IsBuyableBidBuyItNow");
                }
            }
        }

        public AmountType BidIncrement
        {
            get
            {
                return _bidIncrement;
            }

            set
            {
                SetProperty(ref _bidIncrement, value);
            }
        }

        public AmountType MinimumToBid
        {
            get
            {
                return _minimumToBid;
            }

            set
            {
                SetProperty(ref _minimumToBid, value);
            }
        }

        public string Condition
        {
            get
            {
                return _condition;
            }

            set
            {
                SetProperty(ref _condition, value);
            }
        }

        public int ConditionId
        {
            get
            {
                return _conditionId;
            }

            set
            {
                SetProperty(ref _conditionId, value);
            }
        }

        public string Location
        {
            get
            {
                return _location;
            }

            set
            {
                SetProperty(ref _location, value);
            }
        }

        public string PostalCode
        {
            get
            {
                return _postalCode;
            }

            set
            {
                SetProperty(ref _postalCode, value);
            }
        }

        public Boolean HasShipping
        {
            get
            {
                return _hasShipping;
            }

            set
            {
                SetProperty(ref _hasShipping, value);
            }
        }

        public List<ShippingServiceOption> ShippingServiceOptions
        {
            get
            {
                return _shippingServiceOptions;
            }

            set
            {
                SetProperty(ref _shippingServiceOptions, value);
            }
        }

        public List<ShippingServiceOption> InternationalShippingServiceOptions
        {
            get
            {
                return _internationalShippingServiceOptions;
            }

            set
            {
                SetProperty(ref _internationalShippingServiceOptions, value);
            }
        }

        /// <summary>
        /// True when either the domestic list or the international list holds at least one option;
        /// a null list counts as empty.
        /// </summary>
        public Boolean HasShippingServiceOptions
        {
            get
            {
                return ((ShippingServiceOptions != null && ShippingServiceOptions.Count > 0) || (InternationalShippingServiceOptions != null && InternationalShippingServiceOptions.Count > 0));
            }
        }

        /// <summary>
        /// Scans domestic options, then international ones, and returns true at the first option
        /// whose InsuranceOption is anything other than Unknown.
        /// </summary>
        public Boolean HasShippingServiceInsurance
        {
            get
            {
                if (ShippingServiceOptions != null)
                {
                    foreach (var item in ShippingServiceOptions)
                    {
                        if (item.InsuranceOption != InsuranceOptionType.Unknown)
                        {
                            return true;
                        }
                    }
                }

                if (InternationalShippingServiceOptions != null)
                {
                    foreach (var item in InternationalShippingServiceOptions)
                    {
                        if (item.InsuranceOption != InsuranceOptionType.Unknown)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public Boolean HasCalculatedShippingDiscount
        {
            get
            {
                return _hasCalculatedShippingDiscount;
            }

            set
            {
                SetProperty(ref _hasCalculatedShippingDiscount, value);
            }
        }

        public Boolean HasFlatShippingDiscount
        {
            get
            {
                return _hasFlatShippingDiscount;
            }

            set
            {
                SetProperty(ref _hasFlatShippingDiscount, value);
            }
        }

        public Boolean HasPromotionalShippingDiscount
        {
            get
            {
                return _hasPromotionalShippingDiscount;
            }

            set
            {
                SetProperty(ref _hasPromotionalShippingDiscount, value);
            }
        }

        public Boolean HasInternationalPromotionalShippingDiscount
        {
            get
            {
                return _hasInternationalPromotionalShippingDiscount;
            }

            set
            {
                SetProperty(ref _hasInternationalPromotionalShippingDiscount, value);
            }
        }

        public LocalPickup LocalPickup
        {
            get
            {
                return _localPickup;
            }

            set
            {
                // Raises IsLocalPickup as well, since that property is derived partly from this
                // value.
                if (_localPickup != value)
                {
                    _localPickup = value;
                    OnPropertyChanged("LocalPickup");
                    OnPropertyChanged("IsLocalPickup");
                }
            }
        }

        /// <summary>
        /// Sets the backing field directly, so no change notice is raised while the object is being
        /// built.
        /// </summary>
        public EbayItem()
        {
            _localPickup = LocalPickup.No;
        }

        public Boolean IsBuyerResponsibleForShipping 
        {
            get
            {
                return _isBuyerResponsibleForShipping;
            }

            set
            {
                SetProperty(ref _isBuyerResponsibleForShipping, value);
            }
        }

        public AmountType ShippingCost
        {
            get
            {
                return _shippingCost;
            }

            set
            {
                SetProperty(ref _shippingCost, value);
            }
        }

        public AmountType ConvertedShippingCost
        {
            get
            {
                return _convertedShippingCost;
            }

            set
            {
                SetProperty(ref _convertedShippingCost, value);
            }
        }

        public ShippingLocationSet ShipToLocations
        {
            get
            {
                return _shipToLocations;
            }

            set
            {
                SetProperty(ref _shipToLocations, value);
            }
        }

        public ShippingLocationSet ExcludeShipToLocations
        {
            get
            {
                return _excludeShipToLocations;
            }

            set
            {
                SetProperty(ref _excludeShipToLocations, value);
            }
        }

        public string ShippingService
        {
            get
            {
                return _shippingService;
            }

            set
            {
                SetProperty(ref _shippingService, value);
            }
        }

        public Boolean NoShippingOptionsForBuyerCountry
        {
            get
            {
                return _noShippingOptionsForBuyerCountry;
            }

            set
            {
                // ShipsToBuyerCountry reads this flag, and that feeds the AutoPay check used by
                // every buyable flag. A change therefore re-raises the whole buyable set through
                // NotifyBuyableProperties.
                if (_noShippingOptionsForBuyerCountry != value)
                {
                    _noShippingOptionsForBuyerCountry = value;
                    OnPropertyChanged("NoShippingOptionsForBuyerCountry");
                    NotifyBuyableProperties();
                }
            }
        }

        public Boolean eMCEnabled
        {
            get
            {
                return _eMCEnabled;
            }

            set
            {
                SetProperty(ref _eMCEnabled, value);
            }
        }

        public int HandlingTime
        {
            get
            {
                return _handlingTime;
            }

            set
            {
                if (_handlingTime != value)
                {
                    _handlingTime = value;
                    OnPropertyChanged("HandlingTime");
                }
            }
        }

        public ReturnPolicy ReturnPolicy
        {
            get
            {
                return _returnPolicy;
            }

            set
            {
                // ReturnsAccepted is derived from the policy, so it is raised along with
                // ReturnPolicy.
                if (_returnPolicy != value)
                {
                    _returnPolicy = value;
                    OnPropertyChanged("ReturnPolicy");
                    OnPropertyChanged("ReturnsAccepted");
                }
            }
        }

        public Boolean ReturnsAccepted
        {
            get
            {
                // A missing policy counts as returns not accepted.
                if (ReturnPolicy != null && ReturnPolicy.ReturnsAccepted)
                {
                    return true;
                }

                return false;
            }
        }

        public int QuantityAvailable
        {
            get
            {
                return _quantityAvailable;
            }

            set
            {
                // Calls NotifyQuantityProperties only when the value really changes. That method
                // reads CurrentQuantityAvailable, so with a variation selected the notices reflect
                // the variation's stock, not this field.
                if (_quantityAvailable != value)
                {
                    _quantityAvailable = value;
                    OnPropertyChanged("QuantityAvailable");
                    NotifyQuantityProperties();
                }
            }
        }
        
        public int LotSize { get; set; }

        /// <summary>
        /// Subtracts from whichever stock is current. Example: with no variation and
        /// QuantityAvailable at 5, a count of 2 leaves 3. No floor is applied, so the result can
        /// drop below zero, and a negative count adds stock.
        /// </summary>
        public void DecrementQuantityAvailable(int count)
        {
            // Decrement CurrentVariation if available
            if (CurrentVariation != null)
            {
                // The variation's quantity is changed on the Variation object itself, which raises
                // nothing on this item. The NotifyQuantityProperties call below is what updates
                // the bindings.
                CurrentVariation.QuantityAvailable -= count;
            }
            else
            {
                QuantityAvailable -= count;
            }

            // In the item-level branch the QuantityAvailable setter has already notified when the
            // value changed; this call covers the variation branch and repeats the notices
            // otherwise.
            NotifyQuantityProperties();
        }

        /// <summary>
        /// Sets an absolute stock value on the selected variation, or on the item when none is
        /// selected. It then refreshes quantity-dependent flags in the same way as
        /// DecrementQuantityAvailable.
        /// </summary>
        public void AdjustQuantityAvailable(int quantity)
        {
            if (CurrentVariation != null)
            {
                CurrentVariation.QuantityAvailable = quantity;
            }
            else
            {
                QuantityAvailable = quantity;
            }

            NotifyQuantityProperties();
        }

        public AmountType Msrp
        {
            get
            {
                return _msrp;
            }

            set
            {
                // ShowMsrp reads _msrp, so it is raised alongside Msrp whenever the reference
                // changes.
                if (_msrp != value)
                {
                    _msrp = value;
                    OnPropertyChanged("Msrp");
                    OnPropertyChanged("ShowMsrp");
                }
            }
        }

        public Boolean ShowMsrp
        {
            get
            {
                if (AmountType.HasNonZeroValue(_msrp))
                {
                    return true;
                }

                return false;
            }
        }

        public string SavingsRate
        {
            get
            {
                return _savingsRate;
            }

            set
            {
                SetProperty(ref _savingsRate, value);
            }
        }

        public NameValuesList ItemSpecifics
        {
            get
            {
                return _itemSpecifics;
            }

            set
            {
                SetProperty(ref _itemSpecifics, value);
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }

            set
            {
                SetProperty(ref _description, value);
            }
        }

        public string ViewItemUrl { get; set; }

        public Variation CurrentVariation 
        {
            get
            {
                return _currentVariation;
            }

            set
            {
                // Price, converted price, quantity and fixed price buy flags all depend on the
                // selected variation, so each is raised here. FixedOrVariationPriceWithVATMessage
                // is raised by name as well.
                if (_currentVariation != value)
                {
                    _currentVariation = value;
                    OnPropertyChanged("CurrentVariation");
                    OnPropertyChanged("IsBuyableFixedPrice");
                    OnPropertyChanged("IsBuyableFixedPriceMulti");
                    OnPropertyChanged("BuyItNowOrFixedPrice");
                    OnPropertyChanged("FixedPrice");
                    OnPropertyChanged("ConvertedFixedPrice");
                    OnPropertyChanged("FixedOrVariationPrice");
                    OnPropertyChanged("FixedOrVariationPriceWithVATMessage");
                    OnPropertyChanged("ConvertedFixedOrVariationPrice");
                    OnPropertyChanged("CurrentQuantityAvailable");
                }
            }
        }

        public NameValuesList VariationSpecifics { get; set; }

        public VariationPictures VariationPictures { get; set; }

        public List<Variation> Variations { get; set; }

        /// <summary>
        /// The variation picker is editable only when the listing has at least one variation and
        /// has not been won or sold.
        /// </summary>
        public Boolean IsCurrentVariationEditable
        {
            get
            {
                if (Variations != null && Variations.Count > 0 && !IsWonOrSold)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the smallest StartPrice among the variations, using AmountType's ordering
        /// operators, or null when Variations is null or empty.
        /// </summary>
        public AmountType LowestVariationPrice
        {
            get
            {
                AmountType lowestPrice = null;
                if (Variations != null)
                {
                    foreach (var item in Variations)
                    {
                        // The first variation always seeds the result. After that, only a strictly
                        // lower price replaces it, so ties keep the earlier variation's amount.
                        if (lowestPrice == null || lowestPrice > item.StartPrice)
                        {
                            lowestPrice = item.StartPrice;
                        }
                    }
                }

                return lowestPrice;
            }
        }

        /// <summary>
        /// Mirror of LowestVariationPrice: returns the largest StartPrice, or null for a null or
        /// empty list.
        /// </summary>
        public AmountType HighestVariationPrice
        {
            get
            {
                AmountType highestPrice = null;
                if (Variations != null)
                {
                    foreach (var item in Variations)
                    {
                        if (highestPrice == null || highestPrice < item.StartPrice)
                        {
                            highestPrice = item.StartPrice;
                        }
                    }
                }

                return highestPrice;
            }
        }

        /// <summary>
        /// Single source of truth for stock: the selected variation's quantity when present,
        /// otherwise the item-level QuantityAvailable. Buy flags and quantity notices all read this
        /// property.
        /// </summary>
        public int CurrentQuantityAvailable
        {
            get
            {
                if (CurrentVariation != null)
                {
                    return CurrentVariation.QuantityAvailable;
                }

                return QuantityAvailable;
            }
        }

        //*** tax properties

        public ItemTax SalesTax
        {
            get
            {
                return _salesTax;
            }

            set
            {
                SetProperty(ref _salesTax, value);
            }
        }

        public List<ItemTax> TaxTable
        {
            get
            {
                return _taxTable;
            }

            set
            {
                SetProperty(ref _taxTable, value);
            }
        }

        /// <summary>
        /// Joins each tax entry as "jurisdiction percent", separated by a comma and two spaces, and
        /// appends "*" when shipping is taxed. Example: entries A 7.25 (shipping taxed) and B 4
        /// give "A 7.25*,  B 4". A null or empty table gives null.
        /// </summary>
        public string TaxTableString
        {
            get
            {
                if (TaxTable != null && TaxTable.Count > 0)
                {
                    var sb = new StringBuilder();
                    for (var i = 0; i < TaxTable.Count; i++)
                    {
                        if (i == 0)
                        {
                            sb.AppendFormat("{0} {1}", TaxTable[i].JurisdictionID, TaxTable[i].SalesTaxPercent);
                        }
                        else
                        {
                            sb.AppendFormat(",  {0} {1}", TaxTable[i].JurisdictionID, TaxTable[i].SalesTaxPercent);
                        }

                        if (TaxTable[i].ShippingIncludedInTax)
                        {
                            sb.Append("*");
                        }
                    }

                    return sb.ToString();
                }

                return null;
            }
        }

        /// <summary>
        /// Offers held in a BestOffers set win over the separately stored offer. Once BestOffers is
        /// assigned, values written through this setter are not returned until BestOffers is
        /// cleared.
        /// </summary>
        public BestOffer CurrentBestOffer
        {
            get
            {
                if (_bestOffers != null)
                {
                    return _bestOffers.CurrentBestOffer;
                }

                return _currentBestOffer;
            }

            set
            {
                SetProperty(ref _currentBestOffer, value);
            }
        }

        public Boolean BestOfferEnabled
        {
            get
            {
                return _bestOfferEnabled;
            }

            set
            {
                SetProperty(ref _bestOfferEnabled, value);
            }
        }

        /// <summary>
        /// For a seller with a BestOffers set, the value written here is ignored in favour of that
        /// set's full offer count.
        /// </summary>
        public int BestOfferCount
        {
            get
            {
                // show the correct count of offers in seller lists
                if (_bestOffers != null && UserIsSeller)
                {
                    return _bestOffers.AllOffers.Count;
                }

                return _bestOfferCount;
            }

            set
            {
                SetProperty(ref _bestOfferCount, value);
            }
        }

        public BestOffers BestOffers
        {
            get
            {
                return _bestOffers;
            }

            set
            {
                // CurrentBestOffer, BestOfferCount and SellerHasOffers all read _bestOffers, and
                // both offer buy flags depend on those values. Replacing the set therefore raises
                // every one of them.
                if (_bestOffers != value)
                {
                    _bestOffers = value;
                    OnPropertyChanged("BestOffers");
                    OnPropertyChanged("CurrentBestOffer");
                    OnPropertyChanged("BestOfferCount");
                    OnPropertyChanged("SellerHasOffers");
                    OnPropertyChanged("IsBuyableOffer");
                    OnPropertyChanged("IsBuyableAcceptOrCounterOffer");
                }
            }
        }

        /// <summary>
        /// True whenever the user is the seller and a BestOffers set is attached, even if that set
        /// holds no offers.
        /// </summary>
        public Boolean SellerHasOffers
        {
            get
            {
                return UserIsSeller && this.BestOffers != null;
            }
        }

        /// <summary>
        /// Lets a buyer respond to the seller's counter offer. It requires a buyable item with
        /// offers enabled and no blocking reason. The current offer must also be an active seller
        /// counter offer.
        /// </summary>
        public Boolean IsBuyableAcceptOrCounterOffer
        {
            get
            {
                if (!IsBuyableItem)
                {
                    return false;
                }

                if (!BestOfferEnabled)
                {
                    return false;
                }

                if (!String.IsNullOrEmpty(GetNotBuyableReason()))
                {
                    return false;
                }

                // Only an active seller counter offer qualifies; a pending offer from the buyer,
                // or an expired counter offer, leaves the buyer nothing to accept.
                if (CurrentBestOffer != null && CurrentBestOffer.OfferType == BestOfferType.SellerCounterOffer && CurrentBestOffer.IsActive)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Decides whether the buyer may submit a new offer. The item must be buyable with offers
        /// enabled, fewer than three offers must be counted, none may be pending, and no blocking
        /// reason may exist.
        /// </summary>
        public Boolean IsBuyableOffer
        {
            get
            {
                if (!IsBuyableItem)
                {
                    return false;
                }

                // Three or more counted offers block a new offer. Example: with BestOfferCount at
                // 2 the check passes; at 3 it returns false.
                if (!BestOfferEnabled || BestOfferCount >= 3)
                {
                    return false;
                }

                // A new offer is refused while an earlier one still awaits the seller's answer.
                if (CurrentBestOffer != null && CurrentBestOffer.Status == BestOfferStatusType.Pending)
                {
                    return false;
                }

                if (!String.IsNullOrEmpty(GetNotBuyableReason()))
                {
                    return false;
                }

                return true;
            }
        }

        public BusinessSeller BusinessSellerDetails
        {
            get
            {
                return _businessSellerDetails;
            }

            set
            {
                // IsVatIncludedInPrice reads the seller's VAT id and percent, so it is raised
                // together with this property.
                if (_businessSellerDetails != value)
                {
                    _businessSellerDetails = value;
                    OnPropertyChanged("BusinessSellerDetails");
                    OnPropertyChanged("IsVatIncludedInPrice");
                }
            }
        }

        public string SellerVacationNote
        {
            get
            {
                return _sellerVacationNote;
            }

            set
            {
                SetProperty(ref _sellerVacationNote, value);
            }
        }

        public VatStatusCodeType VatStatus
        {
            get
            {
                return _vatStatus;
            }

            set
            {
                if (_vatStatus != value)
                {
                    _vatStatus = value;
                    OnPropertyChanged("VatStatus");
                    OnPropertyChanged("IsVatIncludedInPrice");
                }
            }
        }

        public Boolean IsVatRequiredSite
        {
            get
            {
                // Germany, Switzerland, and Austria require a VAT notice
                return SiteId == EbaySiteId.DE || SiteId == EbaySiteId.AT || SiteId == EbaySiteId.CH;
            }
        }

        /// <summary>
        /// True only on DE, AT or CH sites, when the seller has business details with a non-empty
        /// VAT id and a VAT percent above zero. All four conditions must hold.
        /// </summary>
        public Boolean IsVatIncludedInPrice
        {
            get
            {
                return IsVatRequiredSite && BusinessSellerDetails != null && !String.IsNullOrEmpty(BusinessSellerDetails.VATId) && BusinessSellerDetails.VATPercent > 0;
            }
        }

        public Boolean IsPaymentIntermediationRequired
        {
            get
            {
                return _isPaymentIntermediationRequired;
            }

            set
            {
                SetProperty(ref _isPaymentIntermediationRequired, value);
            }
        }

        public AmountType RewardsAmount
        {
            get
            {
                return _rewardsAmount;
            }

            set
            {
                SetProperty(ref _rewardsAmount, value);
            }
        }

        public int? HoursToDeposit
        {
            get
            {
                return _hoursToDeposit;
            }

            set
            {
                SetProperty(ref _hoursToDeposit, value);
            }
        }

        /// <summary>
        /// Applies only when a transaction exists and HoursToDeposit is positive. It compares the
        /// time elapsed since the transaction's CreatedDate, using the current UTC time, with the
        /// allowed number of hours.
        /// </summary>
        public Boolean IsExpiredMotorsDeposit
        {
            get
            {
                if (HasTransaction)
                {
                    var hoursToDeposit = 0;
                    if (HoursToDeposit != null)
                    {
                        hoursToDeposit = HoursToDeposit.Value;
                        if (hoursToDeposit > 0)
                        {
                            var purchaseDate = Transaction.CreatedDate.Value;

                            var now = DateTime.UtcNow;
                            var ts = now - purchaseDate;

                            // Converts hours to seconds. Example: 48 hours allows 172800 seconds,
                            // so a purchase made 49 hours earlier (176400 seconds) counts as
                            // expired.
                            var allowedDepositSeconds = hoursToDeposit * 60 * 60;

                            return ts.TotalSeconds > allowedDepositSeconds;
                        }
                    }
                }

                return false;
            }
        }

        public string CategoryName { get; set; }

        public string CategoryId { get; set; }

        public string UnitType { get; set; }

        public double UnitQuantity { get; set; }

        /// <summary>
        /// Produces text such as "(amount / unit)". The amount is BuyItNowOrFixedPrice passed
        /// through AmountTypeByDividingByUnitQuantity with UnitQuantity. It requires a non-empty
        /// UnitType, a positive UnitQuantity and a non-zero result; otherwise it returns null.
        /// </summary>
        public string PricePerUnitString
        {
            get
            {
                if (!String.IsNullOrEmpty(UnitType) && UnitQuantity > 0)
                {
                    var amount = BuyItNowOrFixedPrice;
                    if (AmountType.HasNonZeroValue(amount))
                    {
                        amount = amount.AmountTypeByDividingByUnitQuantity(UnitQuantity);
                    }

                    // Checked again after the transformation, so a zero or missing result gives
                    // null instead of a zero-priced label.
                    if (AmountType.HasNonZeroValue(amount))
                    {
                        return String.Format("({0} / {1})", amount.FormattedShort, UnitType);
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Shared gate for every buy flag: it rejects listings that are won or sold, listings the
        /// user is selling, inactive listings and scheduled listings.
        /// </summary>
        protected Boolean IsBuyableItem
        {
            get
            {
                if (IsWonOrSold || UserIsSeller || !IsActive || IsScheduled)
                {
                    return false;
                }

                return true;
            }
        }

        //*** methods

        protected override Boolean GetUserIsBidding()
        {
            // The user counts as bidding if the base class says so, or if MyEbayBuyBidManager has
            // recorded a buy or bid for this item.
            if (base.GetUserIsBidding())
            {
                return true;
            }

            return MyEbayBuyBidManager.Instance.IsUserBuyBid(this);
        }

        /// <summary>
        /// Extends the base notification with every buy flag defined on this class, plus the
        /// variation editability flag. Anything whose buyability can change should be listed here.
        /// </summary>
        protected override void NotifyBuyableProperties()
        {
            base.NotifyBuyableProperties();

            OnPropertyChanged("IsBuyableBid");
            OnPropertyChanged("IsBuyableBidBuyItNow");
            OnPropertyChanged("IsBuyableFixedPrice");
            OnPropertyChanged("IsBuyableFixedPriceMulti");
            OnPropertyChanged("IsBuyableOffer");
            OnPropertyChanged("IsBuyableAcceptOrCounterOffer");
            OnPropertyChanged("IsCurrentVariationEditable");
        }

        /// <summary>
        /// Raises change notices for quantity-derived properties. At zero or below every buyable
        /// flag is re-raised; at one or more the two fixed price flags are, since stock may have
        /// risen from zero or one. CurrentQuantityAvailable is always raised last.
        /// </summary>
        protected void NotifyQuantityProperties()
        {
            var quantityAvailable = CurrentQuantityAvailable;
            if (quantityAvailable <= 0)
            {
                NotifyBuyableProperties();
            }
            else
            {
                // Going from 2 to 1 unit only affects the multi-quantity purchase flag; going up
                // from 0 or 1 can turn on either fixed price flag.
                OnPropertyChanged("IsBuyableFixedPrice");
                OnPropertyChanged("IsBuyableFixedPriceMulti");
            }

            OnPropertyChanged("CurrentQuantityAvailable");
        }

        /// <summary>
        /// Immediate payment is usable only when the listing is AutoPay, the user is not the
        /// seller, and shipping is not freight. The listing must also ship to the buyer's country,
        /// list PayPal among its payment methods, and pass the MEC checks. The first failing
        /// condition returns false.
        /// </summary>
        protected Boolean GetIsPayPalAutoPayEnabled()
        {
            if (!AutoPay)
            {
                return false;
            }

            if (UserIsSeller)
            {
                return false;
            }

            if (IsFreightShipping)
            {
                return false;
            }

            if (!ShipsToBuyerCountry())
            {
                return false;
            }

            // PaymentMethods is a single string searched for the substring "PayPal"; the match is
            // ordinal and case-sensitive.
            if (PaymentMethods == null || !PaymentMethods.Contains("PayPal"))
            {
                return false;
            }

            return DcsManager.Instance.IsMecEnabled && GetIsPaypalAvailableForMec();
        }

        /// <summary>
        /// Applies to a bought item the user did not sell. It returns false once the item is paid
        /// or refunded, or when it uses third-party checkout, belongs to a combined order, ships by
        /// freight or has an expired motors deposit. It also returns false when PayPal is missing
        /// from PaymentMethods, and otherwise requires MEC with defined shipping.
        /// </summary>
        protected Boolean GetIsPaypalEnabled()
        {
            if (UserIsSeller || !HasTransaction)
            {
                return false;
            }

            // PaidStatusType.None is excluded before asking PaidStatusUtil, so an item with no
            // known paid status is still treated as possibly payable.
            if (Transaction.PaidStatus != PaidStatusType.None && PaidStatusUtil.GetIsPaidByStatus(Transaction.PaidStatus))
            {
                return false;
            }

            if (Transaction.PaidStatus == PaidStatusType.Refunded)
            {
                return false;
            }

            if (ThirdPartyCheckout)
            {
                return false;
            }

            if (IsPartOfOrder)
            {
                return false;
            }

            if (IsFreightShipping)
            {
                return false;
            }

            if (IsExpiredMotorsDeposit)
            {
                return false;
            }

            if (PaymentMethods == null || !PaymentMethods.Contains("PayPal"))
            {
                return false;
            }

            return DcsManager.Instance.IsMecEnabled && GetIsPaypalAvailableForMec();
        }

        /// <summary>
        /// True when IsMecEnabled is set and IsPayPalShippingDefinedMec finds a usable shipping
        /// arrangement.
        /// </summary>
        private Boolean GetIsPaypalAvailableForMec()
        {
            if (!DcsManager.Instance.IsMecEnabled)
            {
                return false;
            }

            if (!IsPayPalShippingDefinedMec())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An empty string means nothing blocks the purchase or no message applies. Inactive
        /// listings, the seller's own listings and bought listings return empty here; the buy flags
        /// exclude those through IsBuyableItem instead.
        /// </summary>
        protected string GetNotBuyableReason()
        {
            // These cases return empty rather than a message, so callers must not read an empty
            // result on its own as proof the item can be bought.
            if (!IsActive || UserIsSeller)
            {
                return String.Empty;
            }

            if (HasTransaction)
            {
                return String.Empty;
            }

            var listingTypeString = GetNotBuyableListingTypeString();
            if (!String.IsNullOrEmpty(listingTypeString))
            {
                return listingTypeString;
            }

            // An AutoPay listing without usable immediate payment gets the generic message. The
            // specific cause (shipping, country, missing PayPal) is not reported.
            if (AutoPay && !GetIsPayPalAutoPayEnabled())
            {
                return CommonStrings.NotBuyableGeneric;
            }

            return String.Empty;
        }

        /// <summary>
        /// Maps listing types that cannot be bought through the app to their message. Lead
        /// generation and classified listings share one message, and every other type returns an
        /// empty string.
        /// </summary>
        protected string GetNotBuyableListingTypeString()
        {
            switch (ListingType)
            {
                case Models.ListingType.AdType:
                    return CommonStrings.NotBuyableListingTypeAdType;

                case Models.ListingType.LeadGeneration:
                case Models.ListingType.Classified:
                    return CommonStrings.NotBuyableListingTypeClassified;

                case Models.ListingType.Half:
                    return CommonStrings.NotBuyableListingTypeHalf;

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Checks run in a fixed order and the first match supplies the message, so a refunded item
        /// that also uses third-party checkout reports the refund. Empty means either nothing is
        /// owed or payment can proceed; HasNotPayableReason only distinguishes whether a message
        /// exists.
        /// </summary>
        protected string GetNotPayableReason()
        {
            if (UserIsSeller || !HasTransaction)
            {
                return String.Empty;
            }

            // PaidStatusType.None is excluded before asking whether the status counts as paid,
            // so an unknown status falls through to the remaining checks.
            if (Transaction.PaidStatus != PaidStatusType.None && PaidStatusUtil.GetIsPaidByStatus(Transaction.PaidStatus))
            {
                return String.Empty;
            }

            if (Transaction.PaidStatus == PaidStatusType.Refunded)
            {
                return CommonStrings.NotPayableRefund;
            }

            if (ThirdPartyCheckout)
            {
                return CommonStrings.NotPayable3PXO;
            }

            if (IsPartOfOrder)
            {
                return CommonStrings.NotPayablePartOfOrder;
            }

            if (IsFreightShipping)
            {
                return CommonStrings.NotPayableFreightShipping;
            }

            // Applies only when both the item's site and the app's current site are IN.
            if (SiteId == EbaySiteId.IN && EbaySettings.Instance.CurrentSiteId == EbaySiteId.IN)
            {
                return CommonStrings.NotPayableIndia;
            }

            if (IsExpiredMotorsDeposit)
            {
                return CommonStrings.NotPayableExpiredMotorsDeposit;
            }

            if (PaymentMethods == null || !PaymentMethods.Contains("PayPal"))
            {
                return CommonStrings.NotPayableDoesNotAcceptPayPal;
            }

            // With MEC enabled, the remaining reason depends on whether shipping is defined. With
            // MEC disabled, no further message is given and the result is empty.
            if (DcsManager.Instance.IsMecEnabled)
            {
                return NotPayableReasonMec();
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns the shipping-undefined message when no usable shipping arrangement is found, and
        /// otherwise an empty string.
        /// </summary>
        private string NotPayableReasonMec()
        {
            if (!DcsManager.Instance.IsMecEnabled)
            {
                return CommonStrings.NotPayableUnsupportedCountry;
            }

            if (!IsPayPalShippingDefinedMec())
            {
                return CommonStrings.NotPayableShippingUndefined;
            }

            return String.Empty;
        }

        /// <summary>
        /// True for flat or calculated shipping (including the mixed domestic and international
        /// forms) or any local pickup arrangement. Otherwise it falls back to the HasShipping flag.
        /// </summary>
        protected Boolean IsPayPalShippingDefinedMec()
        {
            // Preferred option for shipping determination
            if (ShippingType == ShippingTypes.CalculatedDomesticFlatInternational || ShippingType == ShippingTypes.FlatDomesticCalculatedInternational || ShippingType == ShippingTypes.Calculated || ShippingType == ShippingTypes.Flat)
            {
                return true;
            }

            // local pickup methods
            if (IsLocalPickupInBuyerCountry() || IsLocalPickup)
            {
                return true;
            }

            // Only reached when the shipping type is none of the four recognised ones and no local
            // pickup applies.
            return HasShipping;
        }

        /// <summary>
        /// Local pickup in the buyer's country wins even when NoShippingOptionsForBuyerCountry is
        /// set. After that, an unknown buyer country or a missing ShipToLocations set is treated as
        /// shipping to the buyer.
        /// </summary>
        protected Boolean ShipsToBuyerCountry()
        {
            // Always true if it is local pickup where buyer lives
            if (IsLocalPickupInBuyerCountry())
            {
                return true;
            }

            // Uses NoShippingOptionsForBuyerCountry property
            if (NoShippingOptionsForBuyerCountry)
            {
                return false;
            }

            // Country codes come from the app settings and are matched through
            // ShipToLocations.ContainsCountry.
            var buyerCountry = EbaySettings.Instance.UserLocation.Country;
            return String.IsNullOrEmpty(buyerCountry) || ShipToLocations == null || ShipToLocations.ContainsCountry(buyerCountry);
        }

        /// <summary>
        /// True only when the item is local pickup and the buyer's country equals the ISO code
        /// derived from the item's site. An empty buyer country never matches.
        /// </summary>
        protected Boolean IsLocalPickupInBuyerCountry()
        {
            if (IsLocalPickup)
            {
                // If item is "Local Pickup" and the buyer and seller are in the same country
                var buyerCountry = EbaySettings.Instance.UserLocation.Country;
                var sellerCountry = EbaySettings.Instance.IsoCodeFromSiteId(SiteId);
                // string.Equals here is an ordinal, case-sensitive comparison, so both codes must
                // use the same casing.
                if (!String.IsNullOrEmpty(buyerCountry) && buyerCountry.Equals(sellerCountry))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This wrapper and the three after it call their underlying method on every read, so each
        /// value reflects current state; nothing is cached.
        /// </summary>
        public string NotBuyableReason
        {
            get
            {
                return GetNotBuyableReason();
            }
        }

        public Boolean HasNotBuyableReason
        {
            get
            {
                return !String.IsNullOrEmpty(GetNotBuyableReason());
            }
        }

        public Boolean IsPayPalEnabled
        {
            get
            {
                return GetIsPaypalEnabled();
            }
        }

        public string NotPayableReason
        {
            get
            {
                return GetNotPayableReason();
            }
        }

        public Boolean HasNotPayableReason
        {
            get
            {
                return !String.IsNullOrEmpty(GetNotPayableReason());
            }
        }

        /// <summary>
        /// A transaction marked local pickup decides first. Otherwise, when no shipping type is
        /// specified, any LocalPickup value other than No counts. In all remaining cases only
        /// LocalPickup.Yes counts.
        /// </summary>
        public Boolean IsLocalPickup
        {
            get
            {
                if (_transaction != null && _transaction.IsLocalPickup)
                {
                    return _transaction.IsLocalPickup;
                }

                // With ShippingType NotSpecified, a pickup value other than Yes or No still counts
                // as local pickup, since the item has no other delivery defined.
                if (ShippingType == Models.ShippingTypes.NotSpecified && LocalPickup != LocalPickup.No)
                {
                    return true;
                }

                return LocalPickup == LocalPickup.Yes;
            }
        }

        /// <summary>
        /// Ignores null or empty URLs and creates the list on first use. A new URL goes to the
        /// front or the back depending on atStart. A URL already present is moved to the front
        /// whatever atStart says. Example: [a, b, c] plus b gives [b, a, c].
        /// </summary>
        public void AddPictureUrl(string pictureUrl, Boolean atStart = false)
        {
            if (!String.IsNullOrEmpty(pictureUrl))
            {
                // The setter is used only to create the list; later additions change it in place
                // without going through the setter.
                if (PictureUrls == null)
                {
                    PictureUrls = new List<string>();
                }

                if (!PictureUrls.Contains(pictureUrl))
                {
                    if (atStart)
                    {
                        PictureUrls.Insert(0, pictureUrl);
                    }
                    else
                    {
                        PictureUrls.Add(pictureUrl);        
                    }                    
                }
                else
                {
                    // Removing before re-inserting keeps each URL once in the list while promoting
                    // it to primary picture.
                    PictureUrls.Remove(pictureUrl);
                    PictureUrls.Insert(0, pictureUrl);
                }
            }
        }

        /// <summary>
        /// Builds a lightweight item from a deal, copying id, origin, title, MSRP, savings rate and
        /// the search image. Msrp goes through its setter and raises change notices. This
        /// constructor does not run the parameterless constructor's LocalPickup initialisation.
        /// </summary>
        public EbayItem(DealItem item)
        {
            if (item != null)
            {
                Id = item.ItemId;
                ItemOrigin = item.ItemOrigin;
                Title = item.Title;
                Msrp = item.MSRP;
                SavingsRate = item.SavingsRate;

                // The search image becomes the only picture, and so also the value of PictureUrl.
                AddPictureUrl(item.SearchImage);
            }
        }

        /// <summary>
        /// Copies only id, origin and title from a finding result; price, shipping and every other
        /// detail stay unset.
        /// </summary>
        public EbayItem(FindingItem item)
        {
            if (item != null)
            {
                Id = item.Id;
                ItemOrigin = item.ItemOrigin;
                Title = item.Title;
            }
        }

        /// <summary>
        /// Copies identity, max bid values, transaction and order membership, which keeps the
        /// purchase and payment checks meaningful. Listing details such as price and shipping are
        /// not carried over.
        /// </summary>
        public EbayItem(MyEbayItem item)
        {
            if (item != null)
            {
                Id = item.Id;
                ItemOrigin = item.ItemOrigin;
                Title = item.Title;
                MaxBid = item.MaxBid;
                ConvertedMaxBid = item.ConvertedMaxBid;
                Transaction = item.Transaction;
                IsPartOfOrder = item.IsPartOfOrder;
            }
        }

        /// <summary>
        /// Copies the same members as the MyEbayItem constructor plus Msrp and SavingsRate.
        /// Variations, pictures, shipping, tax and offer data are not copied.
        /// </summary>
        public EbayItem(EbayItem item)
        {
            if (item != null)
            {
                Id = item.Id;
                ItemOrigin = item.ItemOrigin;
                Title = item.Title;
                MaxBid = item.MaxBid;
                ConvertedMaxBid = item.ConvertedMaxBid;
                Transaction = item.Transaction;
                IsPartOfOrder = item.IsPartOfOrder;
                Msrp = item.Msrp;
                SavingsRate = item.SavingsRate;
            }
        }
    }
}
