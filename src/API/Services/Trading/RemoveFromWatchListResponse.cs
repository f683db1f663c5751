/*
 * Treats the not-in-watch-list condition as not reportable, whether it arrives as the error code
 * or as a warning. Any other outcome is reported.
 */
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class RemoveFromWatchListResponse : EbayTradingResponse
    {
        public override bool ReportableApiError()
        {
            if (TradingErrorCode == EbayErrorCodes.kItemIsNotInWatchListError
                || this.HasWarning(EbayErrorCodes.kItemIsNotInWatchListError))
            {
                return false;
            }

            return true;
        }
    }
}
