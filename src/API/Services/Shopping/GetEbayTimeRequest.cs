/*
 * Asks for the eBay server time; the call carries only the base request body and is answered by
 * GetEbayTimeResponse.
 */
namespace eBay.Common.eBay.API.Services.Shopping
{
    // http://developer.ebay.com/Devzone/shopping/docs/CallRef/GetEbayTime.html

    public class GetEbayTimeRequest : EbayShoppingRequest
    {
        #region Init

        public GetEbayTimeRequest() : base("GeteBayTimeRequest")
        {
            // defaults
            verb = "GeteBayTime";
            ResponseClass = typeof(GetEbayTimeResponse);
        }
        #endregion

        #region BuildRequest
        internal override void BuildRequest()
        {
            base.BuildRequest();
        }
        #endregion
    }
}
