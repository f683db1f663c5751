/*
 * Stores which push notifications a user wants, as on/off flags plus two lead times for watched
 * and bid-on items, and raises change notifications as they are edited. The lead times are snapped
 * to the fixed list from GetTimeLeftIntervals whenever they are set through their properties or
 * their flag is switched on. Instances can be written to and read from a binary stream in a fixed
 * field order behind a version number, copied, compared with Equals, or created with the
 * CreateFor_WINEAPP preset. Init, Copy and Read assign the backing fields directly, so they
 * neither snap the lead times nor raise change notifications.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using Windows.Security.Cryptography;
using Windows.Storage.Streams;
using eBay.Common.Shared;
using eBay.Common.Shared.Interfaces;
using eBay.Common.Shared.Models;

namespace eBay.Common.eBay.API.Models.MobileDeviceNotification
{
    public class NotificationPrefs : BindableBase, IBinarySerializable
    {
        /// <summary>
        /// Default and smallest lead time, both members of the interval list; out-of-range values
        /// fall back to the default.
        /// </summary>
        protected const int kDefaultTimeLeft = 15;
        protected const int kMinimumTimeLeft = 5;

        #region Properties

        /// <summary>
        /// Built once by GetTimeLeftIntervals and shared by all instances.
        /// </summary>
        private static List<int> _timeIntervals = null;

        private bool _outbid;
        public bool OutBid
        {
            get { return _outbid; }
            set { SetProperty(ref _outbid, value); }
        }

        private bool _watchItem;
        public bool WatchItem
        {
            get { return _watchItem; }
            set
            {
                // Turning the flag on re-snaps the stored lead time through the WatchItemTimeLeft
                // setter, which may raise a second change notification; turning it off leaves the
                // lead time as it is.
                SetProperty(ref _watchItem, value);
                if (_watchItem)
                {
                    WatchItemTimeLeft = GetValidTimeLeftInterval(_watchItemTimeLeft);
                }
            }
        }

        private int _watchItemTimeLeft;
        public int WatchItemTimeLeft
        {
            get { return _watchItemTimeLeft; }
            // The stored value is the snapped one, not the value passed in: setting 20 stores 30,
            // and setting 3 or 90 stores 15.
            set { SetProperty(ref _watchItemTimeLeft, GetValidTimeLeftInterval(value)); }
        }

        private bool _bidItem;
        public bool BidItem
        {
            get { return _bidItem; }
            set
            {
                // Same re-snapping as WatchItem, applied to the bid lead time.
                SetProperty(ref _bidItem, value);
                if (_bidItem)
                {
                    BidItemTimeLeft = GetValidTimeLeftInterval(_bidItemTimeLeft);
                }
            }
        }

        private int _bidItemTimeLeft;
        public int BidItemTimeLeft
        {
            get { return _bidItemTimeLeft; }
            set { SetProperty(ref _bidItemTimeLeft, GetValidTimeLeftInterval(value)); }
        }

        private bool _bestOfferPlaced;
        public bool BestOfferPlaced
        {
            get { return _bestOfferPlaced; }
            set { SetProperty(ref _bestOfferPlaced, value); }
        }
        private bool _bestOfferDeclined;
        public bool BestOfferDeclined
        {
            get { return _bestOfferDeclined; }
            set { SetProperty(ref _bestOfferDeclined, value); }
        }

        private bool _counterOffer;
        public bool CounterOffer
        {
            get { return _counterOffer; }
            set { SetProperty(ref _counterOffer, value); }
        }
        private bool _itemMarkedShipped;
        public bool ItemMarkedShipped
        {
            get { return _itemMarkedShipped; }
            set { SetProperty(ref _itemMarkedShipped, value); }
        }
        private bool _itemMarkedPaid;
        public bool ItemMarkedPaid
        {
            get { return _itemMarkedPaid; }
            set { SetProperty(ref _itemMarkedPaid, value); }
        }
        private bool _bidReceived;
        public bool BidReceived
        {
            get { return _bidReceived; }
            set { SetProperty(ref _bidReceived, value); }
        }
        private bool _itemSold;
        public bool ItemSold
        {
            get { return _itemSold; }
            set { SetProperty(ref _itemSold, value); }
        }
        private bool _itemWon;
        public bool ItemWon
        {
            get { return _itemWon; }
            set { SetProperty(ref _itemWon, value); }
        }
        private bool _myMessageseBayMessageHeader;
        public bool MyMessageseBayMessageHeader
        {
            get { return _myMessageseBayMessageHeader; }
            set { SetProperty(ref _myMessageseBayMessageHeader, value); }
        }
        private bool _myMessagesM2MMessageHeader;
        public bool MyMessagesM2MMessageHeader
        {
            get { return _myMessagesM2MMessageHeader; }
            set { SetProperty(ref _myMessagesM2MMessageHeader, value); }
        }
        private bool _auctionCheckoutComplete;
        public bool AuctionCheckoutComplete
        {
            get { return _auctionCheckoutComplete; }
            set { SetProperty(ref _auctionCheckoutComplete, value); }
        }

        #endregion

        #region Constructors

        public NotificationPrefs()
        {
            Init();
        }

        public NotificationPrefs(NotificationPrefs prefs)
        {
            Init();
            this.Copy(prefs);
        }

        protected void Init()
        {
            _watchItemTimeLeft = kDefaultTimeLeft;
            _bidItemTimeLeft = kDefaultTimeLeft;
        }

        #endregion

        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a derived-class instance never equals a
            // plain NotificationPrefs; every flag and both lead times must match.
            if (obj == null || this.GetType() != obj.GetType())
            {
                return false;
            }

            var target = (NotificationPrefs)obj;
            if (_outbid != target._outbid)
            {
                return false;
            }
            if (_watchItem != target._watchItem || _watchItemTimeLeft != target._watchItemTimeLeft)
            {
                return false;
            }
            if (_bidItem != target._bidItem || _bidItemTimeLeft != target._bidItemTimeLeft)
            {
                return false;
            }
            if (_bestOfferPlaced != target._bestOfferPlaced)
            {
                return false;
            }
            if (_bestOfferDeclined != target._bestOfferDeclined)
            {
                return false;
            }
            if (_counterOffer != target._counterOffer)
            {
                return false;
            }
            if (_itemMarkedShipped != target._itemMarkedShipped)
            {
                return false;}
            if (_itemMarkedPaid != target._itemMarkedPaid)
            {
                return false;
            }
            if (_bidReceived != target._bidReceived)
            {
                return false;
            }
            if (_itemSold != target._itemSold)
            {
                return false;
            }
            if (_itemWon != target._itemWon)
            {
                return false;
            }
            if (_myMessageseBayMessageHeader != target._myMessageseBayMessageHeader)
            {
                return false;
            }
            if (_myMessagesM2MMessageHeader != target._myMessagesM2MMessageHeader)
            {
                return false;
            }
            if (_auctionCheckoutComplete != target._auctionCheckoutComplete)
            {
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region IBinarySerializable implementation

        /// <summary>
        /// The layout is an Int32 version of 1, then the flags and the two Int32 lead times in the
        /// order below; Read consumes the same sequence, so a field added or moved has to change in
        /// both methods.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            // Saved data version.
            writer.Write(1);

            writer.Write(_outbid);
            writer.Write(_watchItem);
            writer.Write(_watchItemTimeLeft);
            writer.Write(_bidItem);
            writer.Write(_bidItemTimeLeft);
            writer.Write(_bestOfferPlaced);
            writer.Write(_bestOfferDeclined);
            writer.Write(_counterOffer);
            writer.Write(_itemMarkedShipped);
            writer.Write(_itemMarkedPaid);
            writer.Write(_bidReceived);
            writer.Write(_itemSold);
            writer.Write(_itemWon);
            writer.Write(_myMessageseBayMessageHeader);
            writer.Write(_myMessagesM2MMessageHeader);
            writer.Write(_auctionCheckoutComplete);
        }

        public void Read(BinaryReader reader)
        {
            // Any version other than 1 is logged and ignored: the fields keep their current values
            // and the stream is left just after the version number.
            int dataVersion = reader.ReadInt32();
            if (dataVersion != 1)
            {
                Debug.WriteLine("Bad NotificationPrefs data version = " + dataVersion);
                return;
            }
            // Values go straight into the fields, so lead times from the stream are not snapped
            // and bound views are not told of the new values.
            _outbid = reader.ReadBoolean();
            _watchItem = reader.ReadBoolean();
            _watchItemTimeLeft = reader.ReadInt32();
            _bidItem = reader.ReadBoolean();
            _bidItemTimeLeft = reader.ReadInt32();
            _bestOfferPlaced = reader.ReadBoolean();
            _bestOfferDeclined = reader.ReadBoolean();
            _counterOffer = reader.ReadBoolean();
            _itemMarkedShipped = reader.ReadBoolean();
            _itemMarkedPaid = reader.ReadBoolean();
            _bidReceived = reader.ReadBoolean();
            _itemSold = reader.ReadBoolean();
            _itemWon = reader.ReadBoolean();
            _myMessageseBayMessageHeader = reader.ReadBoolean();
            _myMessagesM2MMessageHeader = reader.ReadBoolean();
            _auctionCheckoutComplete = reader.ReadBoolean();
        }

        #endregion IBinarySerializable implementation

        /// <summary>
        /// Same direct field assignment as Read: no snapping, no notifications, and a null argument
        /// leaves this instance unchanged.
        /// </summary>
        public void Copy(NotificationPrefs prefs)
        {
            if (prefs != null)
            {
                _outbid = prefs._outbid;
                _watchItem = prefs._watchItem;
                _watchItemTimeLeft = prefs._watchItemTimeLeft;
                _bidItem = prefs._bidItem;
                _bidItemTimeLeft = prefs._bidItemTimeLeft;
                _bestOfferPlaced = prefs._bestOfferPlaced;
                _bestOfferDeclined = prefs._bestOfferDeclined;
                _counterOffer = prefs._counterOffer;
                _itemMarkedShipped = prefs._itemMarkedShipped;
                _itemMarkedPaid = prefs._itemMarkedPaid;
                _bidReceived = prefs._bidReceived;
                _itemSold = prefs._itemSold;
                _itemWon = prefs._itemWon;
                _myMessageseBayMessageHeader = prefs._myMessageseBayMessageHeader;
                _myMessagesM2MMessageHeader = prefs._myMessagesM2MMessageHeader;
                _auctionCheckoutComplete = prefs._auctionCheckoutComplete;
            }
        }

        /// <summary>
        /// Returns 5, 10, 15, 30 and 60 in ascending order, which GetValidTimeLeftInterval relies
        /// on to round up to the next interval; the list is built on the first call and the same
        /// object is returned afterwards.
        /// </summary>
        public static IReadOnlyList<int> GetTimeLeftIntervals()
        {
            if (_timeIntervals == null)
            {
                var list = new List<int>();
                list.Add(kMinimumTimeLeft);
                list.Add(10);
                list.Add(NotificationPrefs.kDefaultTimeLeft);
                list.Add(30);
                list.Add(60);
                _timeIntervals = list;
            }
            return _timeIntervals;
        }

        /// <summary>
        /// Rounds an interval up to the smallest list entry at least as large: 7 gives 10, 15 stays
        /// 15, 45 gives 60. Values below kMinimumTimeLeft or above 60 fall back to
        /// kDefaultTimeLeft, so 0 and 120 both give 15.
        /// </summary>
        public int GetValidTimeLeftInterval(int interval)
        {
            IReadOnlyList<int> list = GetTimeLeftIntervals();
            if (list != null)
            {
                foreach (int iter in list)
                {
                    if (interval >= kMinimumTimeLeft && interval <= iter)
                    {
                        return iter;
                    }
                }
            }
            return kDefaultTimeLeft;
        }

        /// <summary>
        /// Preset with every flag on except the two message-header flags; both lead times keep the
        /// 15 from Init, and because the initializer writes the private fields, no snapping or
        /// notification takes place.
        /// </summary>
        public static NotificationPrefs CreateFor_WINEAPP()
        {
            return new NotificationPrefs()
            {
                _outbid = true,
                _watchItem = true,
                _bidItem = true,
                _bestOfferPlaced = true,
                _bestOfferDeclined = true,
                _counterOffer = true,
                _itemMarkedShipped = true,
                _itemMarkedPaid = true,
                _bidReceived = true,
                _itemSold = true,
                _itemWon = true,
                _myMessageseBayMessageHeader = false,
                _myMessagesM2MMessageHeader = false,
                _auctionCheckoutComplete = true,
            };
        }
    }
}
