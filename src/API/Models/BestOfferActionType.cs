/*
 * Lists the actions a best offer can take: none, accept, counter, decline.
 */
namespace eBay.Common.eBay.API.Models
{
	public enum BestOfferActionType
	{
		None = 0,
		Accept = 1,
		Counter = 2,
		Decline = 3
	}

}
