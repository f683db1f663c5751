/*
 * Models best offers on an item and sorts one item's offer history for the current user. BestOffer
 * is a bindable record whose setters raise change notifications. Its EndDate setter also converts
 * the server timestamp to local time and derives TimeLeft from TimeManager.
 * BestOffers.BuildBestOffers stamps each offer with the item's id and buckets it by status and
 * offer type into accepted, sent, pending and ended lists. It marks which offers are active, then
 * picks CurrentBestOffer by role: the first pending offer for a seller, or the last offer by the
 * settings' user for anyone else. For non-sellers it may also trim AllOffers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace eBay.Common.eBay.API.Models
{
        public class BestOffer : Shared.Models.BindableBase
        {
                public string Id
                {
                        get { return _id; }
                        set { SetProperty(ref _id, value, "Id"); }
                }

                public string ItemId
                {
                        get { return _itemId; }
                        set { SetProperty(ref _itemId, value, "ItemId"); }
                }

                public BestOfferActionType Action
                {
                        get { return _action; }
                        set { SetProperty(ref _action, value, "Action"); }
                }

                public BestOfferType OfferType
                {
                        get { return _offerType; }
                        set { SetProperty(ref _offerType, value, "OfferType"); }
                }

                public EbayUser Buyer
                {
                        get { return _buyer; }
                        set { SetProperty(ref _buyer, value, "Buyer"); }
                }

                public string BuyerMessage
                {
                        get { return _buyerMessage; }
                        set { SetProperty(ref _buyerMessage, value, "BuyerMessage"); }
                }

                public TimeSpan TimeLeft
                {
                        get { return _timeLeft; }
                        set { SetProperty(ref _timeLeft, value, "TimeLeft"); }
                }

                public string EndDate
                {
                        get
                        {
                                return _endTime;
                        }
                        set
                        {
                                // Null or empty input is ignored and keeps the previous end date
                                // and time left.
                                if (!string.IsNullOrEmpty(value))
                                {
                                        var index = value.IndexOf("T");
                                        // Only strings with a "T" after the first character, such
                                        // as an ISO date-time, are parsed; anything else is
                                        // silently ignored. A string with a T that DateTime.Parse
                                        // cannot read throws FormatException.
                                        if (index > 0)
                                        {
                                                var stampDateTime = DateTime.Parse(value);
                                                // convert the server utc time to device local time
                                                var ebayLocalTimeStamp = TimeZoneInfo.ConvertTime(stampDateTime, TimeZoneInfo.Local);
                                                // The stored value is formatted local text, not the
                                                // input, so reading EndDate back does not return
                                                // what was assigned.
                                                _endTime = Utilities.DateTimeExt.EbayToLongLocalDateTime(ebayLocalTimeStamp);
                                                OnPropertyChanged("EndTime");

                                                // if end item > current ebay time, compute for the time left
                                                if (ebayLocalTimeStamp > DataManagers.TimeManager.Instance.GetEbayLocalTimeNow())
                                                {
                                                        // TimeLeft goes through its own setter, so a change
                                                        // to it raises a separate TimeLeft notification.
                                                        TimeLeft = DataManagers.TimeManager.Instance.GetEbayTimeLeftFromEbayTimestamp(ebayLocalTimeStamp);
                                                }
                                                else
                                                {
                                                        // An end time at or before the time TimeManager
                                                        // reports as now sets TimeLeft to zero rather than a
                                                        // negative span.
                                                        TimeLeft = TimeSpan.Zero;
                                                }
                                        }
                                }
                        }
                }

                public AmountType Price
                {
                        get { return _price; }
                        set { SetProperty(ref _price, value, "Price"); }
                }

                public AmountType ConvertedPrice
                {
                        get { return _convertedPrice; }
                        set
                        {
                                SetProperty(ref _convertedPrice, value, "ConvertedPrice");
                        }
                }

                /// <summary>
                /// The counter offer amount.
                /// </summary>
                public double CounterPrice
                {
                        get { return _counterPrice; }
                        set { SetProperty(ref _counterPrice, value, "CounterPrice"); }
                }

                public string CurrencyId
                {
                        get { return _currencyId; }
                        set { SetProperty(ref _currencyId, value, "CurrencyId"); }
                }

                public int Quantity
                {
                        get { return _quantity; }
                        set { SetProperty(ref _quantity, value, "Quantity"); }
                }

                public int CounterQuantity
                {
                        get { return _counterQuantity; }
                        set { SetProperty(ref _counterQuantity, value, "CounterQuantity"); }
                }

                public string SellerMessage
                {
                        get { return _sellerMessages; }
                        set { SetProperty(ref _sellerMessages, value, "SellerMessage"); }
                }

                public BestOfferStatusType Status
                {
                        get { return _status; }
                        set { SetProperty(ref _status, value, "Status"); }
                }

                public bool IsActive
                {
                        get { return _isActive; }
                        set { SetProperty(ref _isActive, value, "IsActive"); }
                }

                #region Private fields

                private string _id;
                private string _itemId;
                private BestOfferActionType _action;
                private BestOfferType _offerType;
                private EbayUser _buyer;
                private string _buyerMessage;
                private TimeSpan _timeLeft;
                private string _endTime;
                private AmountType _price;
                private AmountType _convertedPrice;
                private double _counterPrice;
                private string _currencyId;
                private int _quantity;
                private int _counterQuantity;
                private string _sellerMessages;
                private BestOfferStatusType _status;
                private bool _isActive;

                #endregion Private fields
        }

        public class BestOffers
        {
                /// <summary>
                /// Copied from the item when BuildBestOffers runs. It decides IsActive on pending
                /// seller counter offers and how CurrentBestOffer is chosen.
                /// </summary>
                private bool _isSeller;

                public BestOffer CurrentBestOffer { get; protected set; }
                public List<BestOffer> AllOffers { get; protected set; }
                public List<BestOffer> SentOffers { get; protected set; }
                public List<BestOffer> PendingOffers { get; protected set; }
                public List<BestOffer> AcceptedOffers { get; protected set; }
                public List<BestOffer> EndedOffers { get; protected set; }

                /// <summary>
                /// Reads AllOffers, which BuildBestOffers may have trimmed for non-sellers, so it
                /// reflects that trimmed list.
                /// </summary>
                public bool HasOffers { get { return AllOffers.Count > 0; } }

                /// <summary>
                /// All lists start empty rather than null, so HasOffers and Count work on a fresh
                /// instance; CurrentBestOffer stays null until set.
                /// </summary>
                public BestOffers()
                {
                        AllOffers = new List<BestOffer>();
                        SentOffers = new List<BestOffer>();
                        PendingOffers = new List<BestOffer>();
                        AcceptedOffers = new List<BestOffer>();
                        EndedOffers = new List<BestOffer>();
                }


                public static BestOffers BuildBestOffers(List<BestOffer> bestOfferList, EbayItem item)
                {
                        // Returns null rather than an empty BestOffers when the item or list is
                        // missing or the list has no offers, so callers get null for these cases.
                        if (item == null || bestOfferList == null || bestOfferList.Count < 1)
                        {
                                return null;
                        }

                        var retVal = new BestOffers();

                        retVal._isSeller = item.UserIsSeller;
                        // Defaults CurrentBestOffer to the final list entry; the role-specific
                        // rules below may replace it.
                        retVal.CurrentBestOffer = bestOfferList.Last();

                        foreach (var offer in bestOfferList)
                        {
                                // Mutates the caller's offer objects: each one gets the item id,
                                // and each pending one also gets an IsActive value.
                                offer.ItemId = item.Id;
                                retVal.AllOffers.Add(offer);

                                // Example: offers with statuses Accepted, Pending, Pending as
                                // seller counter offer, and Declined land in AcceptedOffers,
                                // PendingOffers, SentOffers and EndedOffers respectively. Every
                                // offer also stays in AllOffers.
                                switch (offer.Status)
                                {
                                        case BestOfferStatusType.Accepted:
                                                retVal.AcceptedOffers.Add(offer);
                                                break;

                                        case BestOfferStatusType.Pending:
                                                if (offer.OfferType == BestOfferType.SellerCounterOffer)
                                                {
                                                        // A pending seller counter offer is active for a
                                                        // non-seller viewer and inactive for the seller.
                                                        offer.IsActive = !retVal._isSeller;
                                                        retVal.SentOffers.Add(offer);
                                                }
                                                else
                                                {
                                                        // Any other pending offer type is active for both
                                                        // roles.
                                                        offer.IsActive = true;
                                                        retVal.PendingOffers.Add(offer);
                                                }
                                                break;

                                        // Every status other than Accepted and Pending is treated
                                        // as ended.
                                        default:
                                                retVal.EndedOffers.Add(offer);
                                                break;
                                }
                        }

                        // The current offer is the latest one that's still pending or the last offer that was declined
                        // - Seller: There should be only one pending seller counter offer OR one pending buyer offer
                        // - Buyer: There could be many levels of new pending buyer & seller counter offers
                        //
                        if (retVal._isSeller)
                        {
                                // For a seller, the first pending offer in input order wins; if
                                // none is pending, the last offer chosen above stays current.
                                if (retVal.PendingOffers.Count > 0)
                                {
                                        retVal.CurrentBestOffer = retVal.PendingOffers.First();
                                }
                        }
                        else
                        {
                                // Offers are matched to the viewer by lower-casing the buyer's
                                // username and comparing it ordinally with the settings' user
                                // name.
                                var buyerList = bestOfferList.Where(o => o.Buyer.Username.ToLower() == EbaySettings.Instance.UserName);
                                if (buyerList != null && buyerList.Count() > 0)
                                {
                                        // The viewer's latest offer in input order becomes
                                        // current, whatever its offer type.
                                        retVal.CurrentBestOffer = buyerList.Last();

                                        // Retrieve the limited offers
                                        buyerList = bestOfferList.Where(o => o.Buyer.Username.ToLower() == EbaySettings.Instance.UserName && !(o.OfferType == BestOfferType.SellerCounterOffer));
                                        if (buyerList != null && buyerList.Count() > 0)
                                        {
                                                var buyerCounterOffers = buyerList.ToList();
                                                // Trimming happens only when the viewer has more
                                                // than three non-counter offers and more than one
                                                // unit is available; otherwise the whole filtered
                                                // list is kept.
                                                if (buyerCounterOffers.Count > 3 && item.QuantityAvailable > 1)
                                                {
                                                        bool found = false;
                                                        int offerIndex = 0;
                                                        // offerIndex is declared outside the loop so that
                                                        // its value survives the break and marks the first
                                                        // accepted offer.
                                                        for (; offerIndex < buyerCounterOffers.Count; offerIndex++)
                                                        {
                                                                if (buyerCounterOffers[offerIndex].Status == BestOfferStatusType.Accepted)
                                                                {
                                                                        found = true;
                                                                        break;
                                                                }
                                                        }

                                                        // range retrieval: 
                                                        // from the first accepted offer to the end
                                                        if (found)
                                                        {
                                                                // Keeps the offers from the first accepted one
                                                                // onward; five offers with the first Accepted at
                                                                // index 2 keep indexes 2, 3 and 4. With no accepted
                                                                // offer nothing is dropped.
                                                                buyerCounterOffers = buyerCounterOffers.GetRange(offerIndex, buyerCounterOffers.Count - offerIndex);
                                                        }
                                                } // end if counter offer count > 3

                                                // AllOffers is replaced by the viewer's own
                                                // non-counter offers. The status lists filled above
                                                // still hold every offer, so the two views can
                                                // differ.
                                                retVal.AllOffers = buyerCounterOffers;
                                        }
                                }
                                else
                                {
                                        // A viewer with no offers of their own gets null, and the
                                        // lists built above are discarded.
                                        retVal = null;
                                }
                        }


                        return retVal;
                }
        }
}
