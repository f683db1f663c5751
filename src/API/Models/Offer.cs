using System;
using eBay.Common.Shared.Models;

namespace eBay.Common.eBay.API.Models
{
    /// <summary>
    /// Offer or counter-offer data. Only MaxBid and Quantity raise change notifications; the other
    /// properties are plain auto-properties.
    /// </summary>
    public class Offer : BindableBase
    {
        #region Properties: Action
        /// <summary>
        /// This property is applicable when submitting a counter-offer in response
        /// to a buyer's negotiation offer. Specifies whether to retract, accept, or
        /// decline a buyer's offer.
        /// </summary>
        public OfferAction Action { set; get; }
        #endregion

        #region Properties: BestOfferID

        /// <summary>
        /// This property is applicable when submitting a counter-offer in response
        /// to a buyer's negotiation offer. Specifies the ID of the seller counter-offer
        /// and should correspond to a buyerMinOfferAmount value of a specific listing
        /// returned by a call to the getMyeBaySelling.
        /// </summary>
        public string BestOfferID { set; get; }

        #endregion

        #region Properties: MaxBid

        /// <summary>
        /// A double amount with no currency attached, unlike the AmountType values used elsewhere.
        /// </summary>
        private double _maxBid;
        /// <summary>
        /// The amount of the offer.
        /// </summary>
        public double MaxBid
        {
            set { SetProperty(ref _maxBid, value); }
            get { return _maxBid; }
        }

        #endregion

        #region Properties: Message

        /// <summary>
        /// Maximum Length: 500
        /// A message to the buyer accompanying a counter-offer. This property is not
        /// applicable when specifying a retract and may be omitted in that case.
        /// </summary>
        public string Message { set; get; }

        #endregion

        #region Properties: Quantity

        private int _quantity;
        /// <summary>
        /// The number of items that the buyer wants to purchase.
        /// Used if the listing has a fixed-price or a Dutch auction.
        /// </summary>
        public int Quantity
        {
            set { SetProperty(ref _quantity, value); }
            get { return _quantity; }
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Action takes its default enum value until it is set.
        /// </summary>
        public Offer()
        {

        }
        #endregion
    }
}
