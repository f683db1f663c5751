using System.Linq;

namespace eBay.Common.eBay.API.Models
{
    /// <summary>
    /// Used for mapping internal eBay Error to the Error Codes that we need to 
    /// show to users in the UI.
    /// </summary>
    public class EbayErrorCodes
    {
        //
        // Default N/A
        // No error
        //
        public readonly static int kNone = 0;
        //
        // Default Other
        // Invalid eBay Username or Password
        //
        public readonly static int kInvalidUserNameOrPassword = 35;
        //
        // Default Other
        // Some Generic Error. Show Copy action to user.
        //
        public readonly static int kGenericTradingError = 36;

        //
        // Default Title
        // The quantity you have chosen exceeds existing availability, please adjust and try again.
        //
        public readonly static int kQuantityError = 79;

        //
        // Default Network
        // There was a problem contacting eBay. Please check your network connection. If the
        // problem persists, contact customer support.
        //
        public readonly static int kApplicationNameInvalidError = 127;

        //
        // The eBay user you're trying to authenticate doesn't have an account. You must have an account
        // to participate in the eBay community.
        //
        public readonly static int kAuthTokenDoesNotExistError = 930;

        //
        // The authentication token of the eBay user you're trying to authenticate is in an error state in eBay's DB
        //
        public readonly static int kAuthTokenNotValidError = 931;

        //
        // Auth Token was canceled or revoked by the application.
        //
        public readonly static int kAuthTokenWasHardExpiredError = 932;

        //
        // You have exceeded usage limit and may not use ReviseItem again.
        //
        public readonly static int kAPIUsageLimit = 518;

        //
        //  Your account has been blocked. Call customer service for more information.
        // 
        public readonly static int kBlockedAccountError = 21944;

        //
        // Account has not yet been activated.
        // 
        public readonly static int kAccountNotYetActivated = 332;

        //
        // Contact eBay Support, Block User account
        // Some failure in the register or authentication process. This is a catch all error for the rest of the errors.
        //
        public readonly static int kInternalApplicationError = 10007;

        //
        // Contact eBay Support, Block User account
        // Warning:Some failure in the register or authentication process. This error
        // is thrown when the TFS response from GetUserProfile is malformed.
        //
        public readonly static int kTrustAndSafetyError = 12310;

        //
        // User must re-authenticate - Warning: A token update or renewal went fine, but the Trust and
        // Safety Profile information is invalid somehow and we must throw an error.
        //
        public readonly static int kTokenInvalidatedError = 16110;

        //
        // User must re-authenticate - Warning: Auth token doesn't exist (for
        // eBaySDK.UpdateTokenWithRememberMe).  This is a special case when the auth token that we
        // have stored is stale.
        //
        public readonly static int kTokenDoesNotExistError = 16119;

        //
        // User must re-authenticate
        // SignIn Page: Your eBay Authorization is Invalid.
        // Register Page: Sorry, an unexpected error has occurred. Please try again later or contact customer support for help.
        //                Your authorization has been revoked. Please start the Agreement process from the beginning.
        // Warning: Auth Token revoked, that means SignInName is wrong.
        //
        public readonly static int kTokenRevokedError = 17470;

        //
        // Gereric Transauction Error
        //
        public readonly static int kGenericDBError = 17777;

        //
        // Given message id is invalid.
        //
        public readonly static int kMessageForGivenIDDoesNotExist = 20118;

        //
        // Item is not in my favourite seller list
        //
        public readonly static int kItemIsNotInWatchListError = 21002;

        //
        // Has not been submitted to be added to the buyer's watchlist.
        //
        public readonly static int kItemAlreadyInWatchListError = 21003;

        //
        // Internal call timed out
        //
        public readonly static int kInputTransferTerminatedError = 21359;

        //
        // Auth Token was revoked by the app
        //
        public readonly static int kAuthTokenRevokedByApp = 21916013;

        //
        // Already has a best offer on the respective item that is not active
        public readonly static int kBestOfferNotFound = 20140;

        //
        //     Only one pending offer is allowed per item at a time. Allowed number of pending offers reached.
        //
        public readonly static int kBestOfferNotEnabled = 20801;

        //
        // Already has 5 active offers for the respective item
        public readonly static int kTooManyBestOffersError = 2191068;

        //
        // Required fields are missing; message is not sent.
        //
        public readonly static int kInvalidQuery = 9003;

        //
        // Invalid Token passed
        // 
        public readonly static int kInvalidIAFToken = 21916984;

        //
        // IAF Token Expired
        //
        public readonly static int kExpiredIAFToken = 21917053;

        //
        // Invalid Product ID
        //
        public readonly static int kGSRInvalidProductID = 20153;

        /*=============================================================*/
        // Comma Separated Ranges

        //
        // IPLimit /Service throttling errors
        // i.e. "You have submitted too many requests. Please try again later or contact customer support for help."
        //
        public readonly static int kIPLimitErrorHi = 1, kIPLimitErrorLo = 21;

        //
        // All client side generated erros for timeouts matches i.e."The call timed out waiting for a response"
        //
        public readonly static int kTimeoutErrorHi = 1, kTimeoutErrorLo = 23;

        //
        // Invalid User or Seller (i.e. DisplayError.Getters example)
        //
        public readonly static int kInvalidSellerIDHi = 10, kInvalidSellerIDLo = 73;

        //
        // Invalid Item (i.e.DisplayError.ItemUnavailable)
        //
        public readonly static int kInvalidItemIDHi = 10, kInvalidItemIDLo = 12;

        //
        // Item has no shipping Error (i.e.DisplayError.ItemHasCalculatedShippingOnly)
        //
        public readonly static int kItemHasNoShippingHi = 10, kItemHasNoShippingLo = 6;

        //
        // Wrong info passed
        //
        public readonly static int kInvalidQueryHi = 10, kInvalidQueryLo = 1;

        //
        // GSR Search Product ID Invalid i.e(DisplayError.InvalidCatalogProduct)
        //
        public readonly static string kInvalidProductID = "41";

    }
}
