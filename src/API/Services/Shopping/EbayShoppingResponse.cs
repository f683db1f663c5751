/*
 * Shopping responses read error nodes in the second error-node format and keep the first blocking
 * error code as two integers, Hi and Lo, taken from a dotted code such as "123.4".
 * ErrorCodeDescription and RecoverableApiError use these numbers, and subclasses compare them with
 * known code pairs to change how an error is handled.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.Shared.Logging;
using System;
using System.Xml.Linq;


namespace eBay.Common.eBay.API.Services.Shopping
{
    public class EbayShoppingResponse : EbayResponse
    {
        #region Properties

        /// <summary>
        /// Set once a code has been stored, so later errors in the same reply cannot overwrite the
        /// first one.
        /// </summary>
        protected bool _haveSetErrorCode;

        public int ShoppingErrorCodeHi { get; protected set; }

        public int ShoppingErrorCodeLo { get; protected set; }

        #endregion

        #region Init.


        public EbayShoppingResponse() : base("urn:ebay:apis:eBLBaseComponents")
        {
            _haveSetErrorCode = false;
        }

        #endregion

        #region Error
  

        public override bool RecoverableApiError()
        {
            // The timeout code pair counts as recoverable, and any other pair falls back to the
            // base rule.
            if (ShoppingErrorCodeHi == EbayErrorCodes.kTimeoutErrorHi && ShoppingErrorCodeLo == EbayErrorCodes.kTimeoutErrorLo)
                return true;

            return base.RecoverableApiError();
        }

        public override string ErrorCodeDescription()
        {
            // Will look like: "S9999.99"
            if (ShoppingErrorCodeHi != 0 || ShoppingErrorCodeLo != 0)
            {
                // Hi 123 and Lo 4 give "S123.4"; when both are zero, the base description with the
                // "S" prefix is used instead.
                return string.Format("S{0}.{1}", ShoppingErrorCodeHi, ShoppingErrorCodeLo);
            }

            return base.ErrorCodeDescription("S");
        }

        internal override ApiError ProcessErrorNode(XElement node)
        {
            return ProcessErrorNode_Flavor2(node);
        }

        public override void PostProcessApiError(ApiError inApiError)
        {
            base.PostProcessApiError(inApiError);

            if (_haveSetErrorCode)
                return;

            // Errors with no severity or with warning severity are skipped, so only the first real
            // error sets the codes.
            if (string.IsNullOrEmpty(inApiError.Severity))
                return;

            if (inApiError.IsWarningSeverity)
                return;

            // The code must split into exactly two integer parts: "123.4" gives Hi 123 and Lo 4,
            // and any other shape is logged and leaves the codes unset.
            var errorArray = inApiError.ErrorCode.Split('.');

            if (errorArray != null && errorArray.Length == 2)
            {
                ShoppingErrorCodeHi = Convert.ToInt32(errorArray[0]);
                ShoppingErrorCodeLo = Convert.ToInt32(errorArray[1]);
                _haveSetErrorCode = true;
            }
            else
            {
                LoggingManager.Instance.LogApi(LoggingLevel.Error, this, string.Format("shopping error code shouldn't look like this: {0}", inApiError.ErrorCode));
            }
        }

        #endregion
    }
}
