/*
 * Builds the XML body of a PlaceOffer call. ItemID and EndUserIP are always written first. The
 * Offer node is added only when Offer is set: Action is always included, while BestOfferID,
 * MaxBid, Message and Quantity are added only when they carry a value. Variation specifics follow
 * when a variation is chosen, and a RoverROI node with a fixed tracking partner code is always
 * added last.
 */
using System.Globalization;
using System.Xml.Linq;

using eBay.Common.eBay.API.Models;

namespace eBay.Common.eBay.API.Services.Trading
{
    /// <summary>
    /// Makes Bid or Best Offer on an eBay Store inventory item or a standard fixed-price item.
    /// http://developer.ebay.com/Devzone/XML/docs/Reference/eBay/PlaceOffer.html
    /// </summary>
    public class PlaceOfferRequest : EbayTradingRequest
    {
        public string ItemID { get; set; }
        public Offer Offer { get; set; }
        public Variation CurrentVariation { get; set; }

        public PlaceOfferRequest()
            : base("PlaceOfferRequest")
        {
            // Turned off in the constructor, so a recoverable error on this call is not retried.
            RetryOnRecoverableError = false;

            verb = "PlaceOffer";
            ResponseClass = typeof(PlaceOfferResponse);
        }

        internal override void BuildRequest()
        {
            base.BuildRequest();
            AddNodeToXmlBodyRootNode("ItemID", ItemID);
            AddNodeToXmlBodyRootNode("EndUserIP", "192.168.0.1");

            var xOffer = CreateNode("Offer");

            if (Offer != null)
            {
                var xaction = new XElement(_serviceNS + "Action", Offer.Action);
                xOffer.Add(xaction);

                if (!string.IsNullOrEmpty(Offer.BestOfferID))
                {
                    xaction = CreateNode("BestOfferID", Offer.BestOfferID);
                    xOffer.Add(xaction);
                }
                // A zero or negative MaxBid is left out.
                if (Offer.MaxBid > 0)
                {
                    // The "F" format under the invariant culture always gives two decimals and a
                    // dot separator, whatever the local culture: 12.5 becomes "12.50".
                    xaction = CreateNode("MaxBid", Offer.MaxBid.ToString("F", CultureInfo.InvariantCulture));
                    xOffer.Add(xaction);
                }
                if (!string.IsNullOrEmpty(Offer.Message))
                {
                    xaction = CreateNode("Message", Offer.Message);
                    xOffer.Add(xaction);
                }
                if (Offer.Quantity > 0)
                {
                    // A zero or negative quantity is left out.
                    xaction = CreateNode("Quantity", Offer.Quantity);
                    xOffer.Add(xaction);
                }

                // An Offer with nothing else set still produces an Offer node holding only its
                // Action.
                AddNodeToXmlBodyRootNode(xOffer);
            }

            if (CurrentVariation != null)
            {
                // VariationSpecificsToNode may return null, in which case no variation node is
                // sent.
                var variationNode = VariationSpecificsToNode(CurrentVariation, _serviceNS);

                if (variationNode != null)
                {
                    AddNodeToXmlBodyRootNode(variationNode);
                }
            }

            // RoverROI
            // Allows applications that earn commissions for certain activity to include the data required for calculating those earnings.
            var roverROI = CreateNode("RoverROI");
            roverROI.Add(CreateNode("TrackingPartnerCode", "eBayTrackingMediaPlex")); //This should always be eBayTrackingMediaPlex,
            AddNodeToXmlBodyRootNode(roverROI);
        }
    }
}
