using System;
using System.Xml.Linq;

using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;

namespace eBay.Common.eBay.API.Services.Trading
{
    /// <summary>
    /// Error reproting for ebay.trading.versionNNN.dll
    /// The problem with ebay.trading.dll is that it has a Xml namespace that might partially overlap with that
    /// ebay.shopping.dll uses.
    /// The response object has to be able to report an eBay error code as updated by the errors it has found
    /// So far I know that there are error codes that come in form of:
    ///     0
    ///     T5
    /// </summary>
    public class EbayTradingResponse : EbayResponse
    {
        protected bool _haveSetErrorCode;

        public int TradingErrorCode { get; protected set; }

        public bool TokenWasBad { get; protected set; }

        public string UglyErrorKey { get; protected set; }

        public EbayTradingResponse()
            : base("urn:ebay:apis:eBLBaseComponents")
        {
            // It stays false until a non-warning error with a severity is recorded, which lets
            // PostProcessApiError keep the first such error.
            _haveSetErrorCode = false;
        }

        /// <summary>
        /// The trading API uses 'T' as its error prefix
        /// </summary>
        public override string ErrorCodeDescription()
        {
            // A stored code of zero means no qualifying error was recorded, so the base class
            // builds the description with the "T" prefix instead.
            if (TradingErrorCode != 0)
            {
                return String.Format("T{0}", TradingErrorCode);
            }
            else
            {
                return base.ErrorCodeDescription("T");
            }       
        }


        internal override ApiError ProcessErrorNode(XElement node)
        {
            return ProcessErrorNode_Flavor2(node);
        }

        /// <summary>
        /// Concerned about error:
        ///     17470: The token is invalid. Verify that the user's stored token has not been query string
        /// modified stored token itself has not been modified in the database
        /// </summary>
        public override void PostProcessApiError(ApiError inApiError)
        {
            base.PostProcessApiError(inApiError);

            // Only look at Error for the top level Error code
            // Also, there may be multiple top level error codes
            // Once set, the first one will be respected.
            if (_haveSetErrorCode)
                 return;

            // Look for a blank Serverity like:
            // <ebl:ErrorCode>17470</ebl:ErrorCode> // TokenIsInvalid
            // <ebl:Message>The eBay authentication token is invalid.</ebl:Message>
            // <ebl:ErrorParameters ParamID="0">
            //    <ebl:Value>eBay.MyWorld.ebay.token      </ebl:Value>
            // </ebl:ErrorParameters>
            if (String.IsNullOrEmpty(inApiError.Severity))
                return;

            if (inApiError.IsWarningSeverity)
                return;

            // Only an error with a non-empty severity that is not a warning gets here.
            // Convert.ToInt32 throws on a non-numeric code, so a code like "T5" would abort
            // post-processing before the flag is set.
            TradingErrorCode = Convert.ToInt32(inApiError.ErrorCode);
            // Set only after the code is stored, so later errors in the same reply cannot
            // overwrite the first qualifying one.
            _haveSetErrorCode = true;

            // See if we can make a connection between errors and ebay.UI error keys
            if ((TradingErrorCode == EbayErrorCodes.kInvalidIAFToken )
                || (TradingErrorCode == EbayErrorCodes.kExpiredIAFToken )
                || (TradingErrorCode == EbayErrorCodes.kAuthTokenNotValidError )
                || (TradingErrorCode == EbayErrorCodes.kApplicationNameInvalidError)
                || (TradingErrorCode == EbayErrorCodes.kAuthTokenWasHardExpiredError)
                || (TradingErrorCode == EbayErrorCodes.kTokenInvalidatedError)
                || (TradingErrorCode == EbayErrorCodes.kTokenDoesNotExistError )
                || (TradingErrorCode == EbayErrorCodes.kTokenRevokedError)
                || (TradingErrorCode == EbayErrorCodes.kAuthTokenRevokedByApp))
            {
                // TokenWasBad is only ever set to true here and is never cleared, so one response
                // reports at most one bad-token verdict.
                TokenWasBad = true;
            }
            else if (TradingErrorCode == EbayErrorCodes.kGenericTradingError)
            {
                // So other errors should be tested to see if we can relate them to an RV key
                if (inApiError.ParametersList != null)
                {
                    foreach (Tuple<string, string> paramsTuple in inApiError.ParametersList)
                    {
                        // Only the parameter whose ParamID is "0" is used, and the first match
                        // wins.
                        if (String.Compare(paramsTuple.Item1, "0", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            // The key is built by replacing dots with underscores and
                            // upper-casing; for example "a.b.c" becomes "A_B_C".
                            UglyErrorKey = paramsTuple.Item2.Replace('.', '_');
                            UglyErrorKey = UglyErrorKey.ToUpperInvariant();                            
                            break;
                        }
                    }
                }
            }
        }
    }
}
