/*
 * Turns a failed API response into one message for the user. A "WebException" Ack is checked
 * first. Otherwise the concrete response type picks the branch: trading, shopping and SOA
 * responses map known error codes to fixed ErrorStrings texts and otherwise keep the service's own
 * long message, and any other response keeps its long message. Finally the error code description,
 * if present, is appended in parentheses unless a branch cleared it. A null response gives null.
 */
using eBay.Common.eBay.API;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Shopping;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.eBay.Resources;
using eBay.Common.Shared.Logging;
using System;
using System.Text;
using Windows.Storage;

namespace eBay.Common.eBay.Utilities
{
    public class EbayErrorHelper
    {
        public static String GetUserFriendlyApiErrorMessage(ApiResponse apiResponse)
        {
            String longMessage = null;
            // Read before branching so it can be appended at the end; a branch sets it to null to
            // suppress the suffix, as in the signed-out and bad-credentials cases.
            String errorCodeDesc = apiResponse == null ? null : apiResponse.ErrorCodeDescription();

            // Ack is compared ignoring case, and this test runs before the type checks, so the
            // timeout text wins even for a trading or shopping response.
            if (apiResponse != null && String.Compare(apiResponse.Ack, "WebException", System.StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                longMessage = ErrorStrings.ErrorTimeout;
            }
            else if (apiResponse as EbayTradingResponse != null)
            {
                EbayTradingResponse tradingResponse = apiResponse as EbayTradingResponse;
                int errorCode = tradingResponse.TradingErrorCode;
                // Several codes share one message, e.g. a usage-limit error and an internal
                // application error both show the high-usage text.
                if (errorCode == EbayErrorCodes.kAPIUsageLimit ||
                    errorCode == EbayErrorCodes.kGenericDBError ||
                    errorCode == EbayErrorCodes.kInputTransferTerminatedError ||
                    errorCode == EbayErrorCodes.kInternalApplicationError)
                {
                    longMessage = ErrorStrings.ErrorHighUsage;
                }
                else if (errorCode == EbayErrorCodes.kInvalidUserNameOrPassword)
                {
                    longMessage = ErrorStrings.ErrorInvalidUserNameOrPass;
                }
                else if (errorCode == EbayErrorCodes.kQuantityError)
                {
                    longMessage = ErrorStrings.ErrorQuantity;
                }
                else if (errorCode == EbayErrorCodes.kTrustAndSafetyError ||
                    errorCode == EbayErrorCodes.kBlockedAccountError)
                {
                    longMessage = ErrorStrings.ErrorTrustAndSafety;
                }
                else if (errorCode == EbayErrorCodes.kExpiredIAFToken ||
                    errorCode == EbayErrorCodes.kTokenRevokedError ||
                    errorCode == EbayErrorCodes.kInvalidIAFToken)
                {
                    longMessage = ErrorStrings.ErrorToken;
                }
                else if (errorCode == EbayErrorCodes.kAuthTokenDoesNotExistError)
                {
                    // well that's not good!! - we should not be making this call without a token!
                    LoggingManager.Instance.LogApi(LoggingLevel.Error, apiResponse, "trading API call made when signed out");

                    // No error to show user
                    longMessage = null;
                    // With both values null the method returns null, so the caller has nothing to
                    // display and the problem is only logged.
                    errorCodeDesc = null;
                }
                else if (errorCode == EbayErrorCodes.kGenericTradingError && !String.IsNullOrEmpty(tradingResponse.UglyErrorKey))
                {
                    // The error key comes from the response and may not exist in the error
                    // strings; if the lookup finds nothing or throws, the service's own long
                    // message is used instead.
                    try
                    {
                        // This goes through the same loader as the ErrorStrings properties, so a
                        // key equal to one of their names yields that property's text.
                        longMessage = ErrorStrings.ResourceManager.GetString(tradingResponse.UglyErrorKey);
                        if (String.IsNullOrEmpty(longMessage))
                        {
                            longMessage = tradingResponse.LongErrorMessage;
                        }
                    }
                    catch (Exception)
                    {
                        longMessage = tradingResponse.LongErrorMessage;
                    }
                }
                else
                {
                    // Trading codes not mapped above keep the service's own long message.
                    longMessage = tradingResponse.LongErrorMessage;
                }
            }
            else if (apiResponse as EbayShoppingResponse != null)
            {
                EbayShoppingResponse shoppingResponse = apiResponse as EbayShoppingResponse;
                int hi = shoppingResponse.ShoppingErrorCodeHi;
                int lo = shoppingResponse.ShoppingErrorCodeLo;
                // Both halves must match; a matching hi with a different lo falls through to the
                // service text.
                if ((hi == EbayErrorCodes.kIPLimitErrorHi) && (lo == EbayErrorCodes.kIPLimitErrorLo))
                {
                    longMessage = ErrorStrings.ErrorHighUsage;
                }
                else
                {
                    longMessage = shoppingResponse.LongErrorMessage;
                }
            }
            else if (apiResponse as EbaySoaResponse != null)
            {
                EbaySoaResponse soaResponse = apiResponse as EbaySoaResponse;
                // The service text is the default, and the checks below replace it only when the
                // first error entry matches a known case; later entries are not examined.
                longMessage = soaResponse.LongErrorMessage;
                var err = soaResponse.FirstApiErrorListEntry;
                if (err != null)
                {
                    // Code "11002" maps to the token text only for a security error, while "10007"
                    // maps to high usage whatever the error's category.
                    if (err.IsSecurityError && String.Equals(err.ErrorCode, "11002"))
                    {
                        longMessage = ErrorStrings.ErrorToken;
                    }
                    else if (String.Equals(err.ErrorCode, "10007"))
                    {
                        longMessage = ErrorStrings.ErrorHighUsage;
                    }
                    else if (err.IsCoreRuntimeError)
                    {
                        // Any core runtime error not already matched by code is shown as a network
                        // problem.
                        longMessage = ErrorStrings.ErrorNetwork;
                    }
                    else if (err.IsApplicationError && String.Equals(err.ErrorCode, "2001"))
                    {
                        longMessage = ErrorStrings.ErrorInvalidUserNameOrPass;
                        // Clearing the description returns the bad-credentials text without a
                        // parenthesised suffix.
                        errorCodeDesc = null;
                    }
                    else if (!String.IsNullOrEmpty(err.Subdomain) && err.Subdomain.Equals("Search", System.StringComparison.CurrentCultureIgnoreCase) && err.ErrorCode.Equals("115", System.StringComparison.CurrentCultureIgnoreCase))
                    {
                        longMessage = ErrorStrings.ErrorSearchBackend;
                    }
                }
            }
            else if (apiResponse != null)
            {
                longMessage = apiResponse.LongErrorMessage;
            }

            // E.g. message "Try again" with description "E1" becomes "Try again (E1)"; with no
            // message the result is just "(E1)".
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
