/*
 * Marks "item already in watch list" as not reportable, whether eBay sends it as the top-level
 * error code or as a warning.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class AddToWatchListResponse : EbayTradingResponse
    {
        public override bool ReportableApiError()
        {
            if ((TradingErrorCode == EbayErrorCodes.kItemAlreadyInWatchListError) 
                || (HasWarning(EbayErrorCodes.kItemAlreadyInWatchListError)))
            {
                return false;
            }

            return true;
        }


    }
}
