/*
 * Offer actions stored as int with no XmlEnum names; Accept is 0 and the default.
 */
namespace eBay.Common.eBay.API.Models
{
    public enum OfferAction : int
    {
        Accept,
        Bid,
        Counter,
        Decline,
        Offer,
        Purchase
    }
}
