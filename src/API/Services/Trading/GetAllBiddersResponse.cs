/*
 * Reads the HighBidder string from a GetAllBidders reply. The base setup runs first, and parsing
 * happens only once the content is ready; otherwise HighBidder stays unset.
 */
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetAllBiddersResponse : EbayTradingResponse
    {
        #region Declaration

        // root information
        public string HighBidder { get; set; }

        #endregion

        #region Response Methods

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            if (IsContentReady())
                ProcessResponse();
        }

        internal override void ProcessResponse()
        {
            HighBidder = contentNode.GetChildString(serviceNS + "HighBidder"); 
        }
        #endregion Response Methods
    }
}
