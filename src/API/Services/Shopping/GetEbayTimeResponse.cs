/*
 * Reads the server time from the Timestamp element of a GetEbayTime reply once content is ready.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using System;

namespace eBay.Common.eBay.API.Services.Shopping
{
    public class GetEbayTimeResponse : EbayShoppingResponse
    {
        #region Properties

        public DateTime? EbayTime;

        #endregion

        #region SetupFromResponse
        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();

            if (IsContentReady())
                ProcessResponse();
        }
        #endregion

        #region ProcessResponse

        internal override void ProcessResponse()
        {
            // Null is passed as the default, so a missing Timestamp leaves EbayTime null, the same
            // as when no content was processed.
            EbayTime = contentNode.GetChildDateTime(serviceNS, "Timestamp", null);
        }
        #endregion
    }
}
