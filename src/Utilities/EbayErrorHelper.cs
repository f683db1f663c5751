using eBay.Common.eBay.API;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.Shared.Logging;
using System;
using System.Text;
using Windows.Storage;

namespace eBay.Common.eBay.Utilities
{
    public class EbayErrorHelper
    {
        /// <summary>
        /// Picks a message the user can read for a failed service response, then appends the error
        /// code description in parentheses when there is one. Returns null for a null response, and
        /// for a signed-out trading call.
        /// </summary>
        public static String GetUserFriendlyApiErrorMessage(global::eBay.Common.eBay.API.Services.Base.ApiResponse apiResponse)
        {
            String longMessage = null;
            global::eBay.Common.eBay.API.Services.Base.ApiResponse response = apiResponse as global::eBay.Common.eBay.API.Services.Base.ApiResponse;
            String errorCodeDesc = response == null ? null : response.ErrorCodeDescription();

            // A response whose Ack is "WebException" is reported as a timeout before any
            // type-specific mapping runs, so it wins over every branch below.
            if (apiResponse != null && String.Compare(apiResponse.Ack, "WebException", System.StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorTimeout;
            }
            else if (apiResponse as global::eBay.Common.eBay.API.Services.Trading.EbayTradingResponse != null)
            {
                global::eBay.Common.eBay.API.Services.Trading.EbayTradingResponse response2 = apiResponse as global::eBay.Common.eBay.API.Services.Trading.EbayTradingResponse;
                int errorCode = response2.TradingErrorCode;
                // Usage limits, database, transfer and internal application errors all show the
                // same high-usage text.
                if (errorCode == EbayErrorCodes.kAPIUsageLimit ||
                    errorCode == EbayErrorCodes.kGenericDBError ||
                    errorCode == EbayErrorCodes.kInputTransferTerminatedError ||
                    errorCode == EbayErrorCodes.kInternalApplicationError)
                {
                    longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorHighUsage;
                }
                else if (errorCode == EbayErrorCodes.kInvalidUserNameOrPassword)
                {
                    longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorInvalidUserNameOrPass;
                }
                else if (errorCode == EbayErrorCodes.kQuantityError)
                {
                    longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorQuantity;
                }
                else if (errorCode == EbayErrorCodes.kTrustAndSafetyError ||
                    errorCode == EbayErrorCodes.kBlockedAccountError)
                {
                    longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorTrustAndSafety;
                }
                else if (errorCode == EbayErrorCodes.kExpiredIAFToken ||
                    errorCode == EbayErrorCodes.kTokenRevokedError ||
                    errorCode == EbayErrorCodes.kInvalidIAFToken)
                {
                    longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorToken;
                }
                else if (errorCode == EbayErrorCodes.kAuthTokenDoesNotExistError)
                {
                    // well that's not good!! - we should not be making this call without a token!
                    LoggingManager.Instance.LogApi(LoggingLevel.Error, apiResponse, "trading API call made when signed out");

                    // No error to show user
                    longMessage = null;
                    // Clearing the description too keeps the final step from turning this into a
                    // parenthesised-only message, so the user sees nothing.
                    errorCodeDesc = null;
                }
                else if (errorCode == EbayErrorCodes.kGenericTradingError && !String.IsNullOrEmpty(response2.UglyErrorKey))
                {
                    // The error key comes from the response and may not exist in the error
                    // strings; if the lookup finds nothing or throws, the service's own long
                    // message is used instead.
                    try
                    {
                        longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ResourceManager.GetString(response2.UglyErrorKey);
                        if (String.IsNullOrEmpty(longMessage))
                        {
                            longMessage = response2.LongErrorMessage;
                        }
                    }
                    catch (Exception)
                    {
                        longMessage = response2.LongErrorMessage;
                    }
                }
                else
                {
                    longMessage = response2.LongErrorMessage;
                }
            }
            else if (apiResponse as global::eBay.Common.eBay.API.Services.Shopping.EbayShoppingResponse != null)
            {
                global::eBay.Common.eBay.API.Services.Shopping.EbayShoppingResponse response3 = apiResponse as global::eBay.Common.eBay.API.Services.Shopping.EbayShoppingResponse;
                int hi = response3.ShoppingErrorCodeHi;
                int lo = response3.ShoppingErrorCodeLo;
                // Only this exact hi/lo pair counts as the IP limit; any other pair falls through
                // to the service text.
                if ((hi == EbayErrorCodes.kIPLimitErrorHi) && (lo == EbayErrorCodes.kIPLimitErrorLo))
                {
                    longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorHighUsage;
                }
                else
                {
                    longMessage = response3.LongErrorMessage;
                }
            }
            else if (apiResponse as global::eBay.Common.eBay.API.Services.Base.EbaySoaResponse != null)
            {
                global::eBay.Common.eBay.API.Services.Base.EbaySoaResponse response4 = apiResponse as global::eBay.Common.eBay.API.Services.Base.EbaySoaResponse;
                // Start with the service text so that an entry matching none of the cases below
                // keeps it.
                longMessage = response4.LongErrorMessage;
                var err = response4.FirstApiErrorListEntry;
                if (err != null)
                {
                    // Order matters: the security check on 11002 comes before the plain 10007
                    // check and the general core-runtime case.
                    if (err.IsSecurityError && String.Equals(err.ErrorCode, "11002"))
                    {
                        longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorToken;
                    }
                    else if (String.Equals(err.ErrorCode, "10007"))
                    {
                        longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorHighUsage;
                    }
                    else if (err.IsCoreRuntimeError)
                    {
                        longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorNetwork;
                    }
                    else if (err.IsApplicationError && String.Equals(err.ErrorCode, "2001"))
                    {
                        longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorInvalidUserNameOrPass;
                        // No code description is appended to a bad-credentials message.
                        errorCodeDesc = null;
                    }
                    else if (!String.IsNullOrEmpty(err.Subdomain) && err.Subdomain.Equals("Search", System.StringComparison.CurrentCultureIgnoreCase) && err.ErrorCode.Equals("115", System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        longMessage = global::eBay.Common.eBay.Resources.ErrorStrings.ErrorSearchBackend;
                    }
                }
            }
            else if (apiResponse != null)
            {
                longMessage = apiResponse.LongErrorMessage;
            }

            // Example: message "Try again" with description "E1" becomes "Try again (E1)"; an
            // empty message becomes "(E1)".
            if (!String.IsNullOrEmpty(errorCodeDesc))
            {
                if (String.IsNullOrEmpty(longMessage))
                {
                    longMessage = String.Format("({0})", errorCodeDesc);
                }
                else
                {
                    longMessage += String.Format(" ({0})", errorCodeDesc);
                }
            }
            return longMessage;
        }

    }
}
