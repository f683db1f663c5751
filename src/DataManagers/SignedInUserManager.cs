/*
 * Manages one signed-in user session and the location checks that follow sign-in. SignIn sends a
 * token request on a background thread. Its completion stores the username and token, and
 * FinishSignedIn then builds CurrentEbayUser, publishes SignedIn, and fetches user or address data
 * for any stored location that is missing. Those replies save a country and postal code; when the
 * country matches the current site's ISO code, a postal-code test request goes out, and
 * preferences are saved in the background once no test is pending. Every pending request lives in
 * a field guarded by _pendingObject, and each completion handler compares the reply with that
 * field so replies to replaced requests are dropped. A site change reruns the postal-code tests.
 */
using System;
using System.Xml.Serialization;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.AddressBook;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Finding;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.eBay.API.Services.UserAuthentication;
using eBay.Common.eBay.Utilities;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Utilities;

namespace eBay.Common.eBay.DataManagers
{
    public class SignedInUserManager
    {
        #region Private Variables

        /// <summary>
        /// Lock for _requestInProgress and the pending request fields; it is created in the
        /// constructor before any request can be sent.
        /// </summary>
        private object _pendingObject;

        #endregion

        #region Pending Requests

        /// <summary>
        /// Set by DoSignIn and cleared by ResetState, so it covers only the token request; the
        /// user, address and postal-code requests sent after sign-in never set it.
        /// </summary>
        private bool _requestInProgress;
        /// <summary>
        /// Each pending field holds the latest request of its kind, and its completion handler
        /// passes it to IsResponseCurrent so replies to older requests are ignored; null means none
        /// of that kind is outstanding.
        /// </summary>
        private GetTokenIafRequest _pendingGetTokenIafRequest;
        private GetUserRequest _pendingGetUserRequest;
        private GetAddressesRequest _pendingGetAddressesRequest;
        private FindItemsAdvancedRequest _pendingCheckPostalCode_Trading;
        private FindItemsAdvancedRequest _pendingCheckPostalCode_AddressBook;

        #endregion

        #region Properties

        /// <summary>
        /// True only when no token request is running and no token is stored.
        /// </summary>
        public bool CanSignIn
        {
            get
            {
                if (IsSigningIn || IsSignedIn)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// True only when a token is stored and no token request is running.
        /// </summary>
        public bool CanSignOut
        {
            get
            {
                if (IsSigningIn || !IsSignedIn)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Signed-in state comes only from the stored token, not from CurrentEbayUser, so it is
        /// already true at startup when a saved token exists and before FinishSignedIn has run.
        /// </summary>
        public bool IsSignedIn
        {
            get
            {
                var authToken = EbaySettings.Instance.UserAuthTokenIaf;
                if (!string.IsNullOrEmpty(authToken))
                    return true;
                return false;
            }
        }

        public bool IsSigningIn
        {
            get
            {
                var isSigningIn = false;
                lock (_pendingObject)
                {
                    isSigningIn = _requestInProgress;
                }

                return isSigningIn;
            }
        }

        /// <summary>
        /// Built by FinishSignedIn and set to null by DoSignOut; null until the first sign-in
        /// finishes.
        /// </summary>
        public EbayUser CurrentEbayUser { get; protected set; }

        /// <summary>
        /// The currently signed in user's username.
        /// </summary>
        public string CurrentUserName
        {
            get
            {
                return EbaySettings.Instance.UserName;
            }
        }

        /// <summary>
        /// Holds the failed token reply, or a successful reply with an empty TokenRef; cleared at
        /// the start of each sign-in and by ClearErrors.
        /// </summary>
        public ApiResponse SignInErrorResponse { get; protected set; }
        /// <summary>
        /// Holds an exception thrown while building or sending the token request.
        /// </summary>
        public Exception SignInErrorException { get; protected set; }

        public bool HasError
        {
            get
            {
                if (SignInErrorResponse != null || SignInErrorException != null)
                    return true;
                return false;
            }
        }

        /// <summary>
        /// Reads the errors from the singleton Instance. The exception is checked second, so its
        /// message wins when both errors are set; returns null when neither is set.
        /// </summary>
        public string SignInError
        {
            get
            {
                string toReturn = null;
                var response = Instance.SignInErrorResponse;
                if (response != null)
                    toReturn = EbayErrorHelper.GetUserFriendlyApiErrorMessage(response);

                var exception = Instance.SignInErrorException;
                if (exception != null)
                    toReturn = exception.Message;

                return toReturn;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Raised only after the lock is released, so handlers never run while _pendingObject is
        /// held.
        /// </summary>
        public event EventHandler<EventArgs> SignInErrorOccurred;

        #endregion

        /// <summary>
        /// Returns null until InstanceCreator has been read once.
        /// </summary>
        public static SignedInUserManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Creates the singleton on first read. A token already stored at that moment means a saved
        /// sign-in, so it is tracked as a sign-in and FinishSignedIn rebuilds the user and fetches
        /// any missing location.
        /// </summary>
        public static SignedInUserManager InstanceCreator
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SignedInUserManager();
                    // if the user is signed in, then the call to create this singleton came from the app startup
                    if (!string.IsNullOrEmpty(EbaySettings.Instance.UserAuthTokenIaf))
                    {
                        TrackingManager.Instance.TrackActivity_UserSignedIn(_instance.CurrentUserName, true, false);
                        _instance.FinishSignedIn();
                    }
                }
                return _instance;
            }
        }

        #region Constructor

        private static SignedInUserManager _instance;
        /// <summary>
        /// Subscribes to SiteChanged for the whole lifetime of the singleton.
        /// </summary>
        private SignedInUserManager()
        {
            _pendingObject = new object();
            EbayEvents.SiteChanged += EbayEvents_SiteChanged;
        }

        /// <summary>
        /// Only a signed-in user gets this handling. Both tested flags are set to true first;
        /// CheckSiteMatch then sets a source's flag back to false when its country differs from the
        /// new site. A new postal-code test is sent only for a source whose country matches.
        /// </summary>
        private void EbayEvents_SiteChanged(object sender, EventArgs e)
        {
            if( IsSignedIn )
                {
                    // re-set the trading tested flag
                    EbaySettings.Instance.UserLocation.UpdateTestedFromTrading( true );

                    // re-set the AddressBook tested flag
                    EbaySettings.Instance.UserLocation.UpdateTestedFromAddressBook( true );

                    // check for a match from Trading
                    if( CheckSiteMatch_Trading() )
                    {
                        var trading = EbaySettings.Instance.UserLocation.LocationFromTrading;
                        CheckPostalCode_Trading( trading.PostalCode );
                    }

                    // check for a match from AddressBook
                    if( CheckSiteMatch_AddressBook() )
                    {
                        var addressBook = EbaySettings.Instance.UserLocation.LocationFromAddressBook;
                        CheckPostalCode_AddressBook( addressBook.PostalCode );
                    }
                }
        }

        #endregion

        #region Private Methods

        #region Connector Event Handlers

        /// <summary>
        /// The token reply is handled in three ways under the lock. With no pending request, as
        /// after a cancel, it is discarded and the state reset. A stale reply is ignored and the
        /// newer request stays pending. A failure or an empty TokenRef is recorded as an error. The
        /// error event is raised after the lock is released.
        /// </summary>
        protected void EbayConnector_GetTokenIafRequestCompleted(ApiResponse response)
        {
            var tokenResponse = (GetTokenIafResponse)response;
            bool invokeSignInErrorOccurredHandler = false;

            lock (_pendingObject)
            {
                if(_pendingGetTokenIafRequest == null)
                {
                    // request is no longer needed, discard
                    ResetState();
                    return;
                }

                // A reply to an earlier, cancelled request is dropped; the newer one stays pending.
                if (!ApiResponse.IsResponseCurrent(response, _pendingGetTokenIafRequest))
                {
                    return;
                }

                if (ApiResponse.IsResponseSuccess(tokenResponse) == false || string.IsNullOrEmpty(tokenResponse.TokenRef))
                {
                    SignInErrorResponse = tokenResponse;
                    invokeSignInErrorOccurredHandler = true;

                    ResetState();
                }
            }

            if (invokeSignInErrorOccurredHandler)
            {
                FireSignInErrorOccurred();
                return;
            }

            // The username is taken from the request, so it is the id cleaned by CleanUpToken,
            // lowercased. For example " <Shop>Owner " becomes "ShopOwner" and then "shopowner".
            var username = ((GetTokenIafRequest)tokenResponse.Request).UserId.ToLower();

            // this might be the deferred sign in from appstart
            if(EbaySettings.Instance.HasAUserSignedIn == false)
                {
                    TrackingManager.Instance.TrackActivity_UserSignedIn(username, false, true);
                }

            // Storing the token here is what makes IsSignedIn true.
            EbaySettings.Instance.UpdateEbayUserPreferences(username,
                                                            tokenResponse.TokenRef,
                                                            false);

            // Reset comes before FinishSignedIn. This way IsSigningIn is already false when
            // SignedIn is published, and the GetUser and GetAddresses requests that FinishSignedIn
            // makes pending are not wiped out by this reset.
            ResetState();

            FinishSignedIn();
        }

        /// <summary>
        /// Replies to replaced requests are dropped. A failure is published as an API error. A
        /// success is applied only if the user is still signed in, so a sign-out during the request
        /// leaves the settings untouched. The pending field is cleared whenever the reply is
        /// current.
        /// </summary>
        protected void EbayConnector_GetUserCompleted(ApiResponse response)
        {
            if (ApiResponse.IsResponseCurrent(response, _pendingGetUserRequest) == false)
                return;

            if (response.Success() == false)
            {
                EbayEvents.PublishApiErrorOccurred(this, response);
            }
            else if (IsSignedIn)
            {
                // return information from the response
                var successfulResponse = response as GetUserResponse;
                CurrentEbayUser.IsStoreOwner = successfulResponse.IsStoreOwner;
                // save some preferences
                EbaySettings.Instance.UpdateEbayUserPreferences(successfulResponse.Msuuid,
                                                                successfulResponse.Country,
                                                                successfulResponse.PostalCode,
                                                                true);

                // check the postal code
                if( CheckSiteMatch_Trading( ) )
                {
                    CheckPostalCode_Trading( successfulResponse.PostalCode );
                }
                        
                // publish the signed in user
                EbayEvents.PublishSignedInUserReady(this);
            }

            _pendingGetUserRequest = null;
        }

        /// <summary>
        /// A failed test marks the Trading location as not tested. The pending field is then
        /// cleared, and preferences are saved only when the address book test has also finished.
        /// For example, if both tests are out and Trading replies first, nothing is saved until the
        /// address book reply arrives.
        /// </summary>
        protected void EbayConnector_CheckPostalCode_Trading(ApiResponse response)
        {
            var checkResponse = response as FindItemsAdvancedResponse;
            if (ApiResponse.IsResponseCurrent(checkResponse, _pendingCheckPostalCode_Trading) == false)
            {
                // request is no longer needed, discard
                return;
            }

            // if the check was not successful, remember that	
            if ( !ApiResponse.IsResponseSuccess( checkResponse ) )
                EbaySettings.Instance.UserLocation.UpdateTestedFromTrading( false );

            // clear the pending object
            lock (_pendingObject)
            {
                _pendingCheckPostalCode_Trading = null;

                if(_pendingCheckPostalCode_Trading == null && _pendingCheckPostalCode_AddressBook == null )
                {
                    // we're done checking the postal code - save the pending prefs
                    EbaySettings.Instance.SavePrefsInBackground();
                }
            }

        }

        /// <summary>
        /// Mirrors the Trading handler for the address book location: a failed test marks it not
        /// tested, and the save waits until both pending tests are cleared.
        /// </summary>
        protected void EbayConnector_CheckPostalCode_AddressBook(ApiResponse response)
        {
            var checkResponse = response as FindItemsAdvancedResponse;
            if (ApiResponse.IsResponseCurrent(checkResponse, _pendingCheckPostalCode_AddressBook) == false)
            {
                // request is no longer needed, discard
                return;
            }

            // if the check was not successful, remember that	
            if ( !ApiResponse.IsResponseSuccess( checkResponse ) )
                EbaySettings.Instance.UserLocation.UpdateTestedFromAddressBook( false );

            // clear the pending object
            lock (_pendingObject)
            {
                _pendingCheckPostalCode_AddressBook = null;

                if(_pendingCheckPostalCode_Trading == null && _pendingCheckPostalCode_AddressBook == null )
                {
                    // we're done checking the postal code - save the pending prefs
                    EbaySettings.Instance.SavePrefsInBackground();
                }
            }
        }

        /// <summary>
        /// Replies with warnings are accepted too. An empty postal code changes nothing, and a
        /// failed reply is not published as an error, unlike GetUser.
        /// </summary>
        protected void EbayConnector_GetAddressesCompleted(ApiResponse response)
        {
            if (ApiResponse.IsResponseCurrent(response, _pendingGetAddressesRequest) == false)
                return;

            var addressesResponse = response as GetAddressesResponse;
            if ( response.IsSuccessOrWarning( ) )
                {
                    var postalCode = addressesResponse.PostalCode;
                    if( string.IsNullOrEmpty( postalCode ) == false )
                        {
                            EbaySettings.Instance.UserLocation.UpdateLocationFromAddressBook( addressesResponse.Country, postalCode, true );

                            // check the postal code
                            if( CheckSiteMatch_AddressBook( ) )
                            {
                                CheckPostalCode_AddressBook( postalCode );
                            }
                        }
                }
        }

        #endregion

        #region Event Invokers

        /// <summary>
        /// The delegate is copied to a local so a handler unsubscribing between the null check and
        /// the call cannot cause a null invocation.
        /// </summary>
        protected void FireSignInErrorOccurred()
        {
            var handler = SignInErrorOccurred;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Removes every '&lt;', '&gt;' and '&amp;' and then trims the ends; for example "
        /// a&lt;b&gt;&amp;c " becomes "abc". A null token would throw, and SignIn rejects null ids
        /// before this is reached.
        /// </summary>
        private string CleanUpToken(string token)
        {
            return token.Replace("<", "").Replace(">", "").Replace("&", "").Trim();
        }

        #region Reset State
        /// <summary>
        /// Clears every pending request and the in-progress flag. The token handler treats a null
        /// pending request as discarded. The lock is re-entrant, so callers that already hold
        /// _pendingObject can call this.
        /// </summary>
        private void ResetState()
        {
            lock (_pendingObject)
            {
                _pendingGetTokenIafRequest = null;
                _pendingGetUserRequest = null;
                _pendingGetAddressesRequest = null;
                _pendingCheckPostalCode_AddressBook = null;
                _pendingCheckPostalCode_Trading = null;
                _requestInProgress = false;
            }
        }
        #endregion

        #region SignIn

        /// <summary>
        /// CanSignIn is checked again inside the lock, and _requestInProgress is set under that
        /// same lock. So of two callers that both passed the unlocked check in SignIn, only one
        /// sends a token request.
        /// </summary>
        private void DoSignIn(string userId, string password)
        {
            var invokeSignInErrorOccured = false;

            lock (_pendingObject)
            {
                // invoke the GetTokenIaf operation, and then figure out the rest
                if (CanSignIn == false)
                {
                    LoggingManager.Instance.LogApi(LoggingLevel.Warn, null, "SignIn called while request in progress");
                    return;
                }

                // we're about to try something: remember this
                _requestInProgress = true;

                try
                {
                    // start remembering
                    SignInErrorResponse = null;
                    SignInErrorException = null;

                    var cleanUserId = CleanUpToken(userId);

                    _pendingGetTokenIafRequest = new GetTokenIafRequest(cleanUserId, password);
                    // A throw from creating or sending the request is caught below, recorded in
                    // SignInErrorException, and reported through the error event after the lock is
                    // released.
                    EbayConnector.SendRequestOnThread(_pendingGetTokenIafRequest, EbayConnector_GetTokenIafRequestCompleted, this);
                }
                catch (Exception e)
                {
                    invokeSignInErrorOccured = true;
                    SignInErrorException = e;
                    ResetState();
                }
            }

            if (invokeSignInErrorOccured)
            {
                FireSignInErrorOccurred();
            }
        }

        #endregion

        #region CancelSignIn

        /// <summary>
        /// Resets only while a token request is running, so a late token reply finds no pending
        /// request and is discarded; SignInCancelled is published in every case.
        /// </summary>
        private void DoCancelSignIn()
        {
            lock (_pendingObject)
            {
                if (_requestInProgress)
                {
                    ResetState();
                }
            }

            EbayEvents.PublishSignInCancelled(this);
        }

        #endregion

        #region SignOut

        /// <summary>
        /// The token and username are read before ClearEbayUserSettings erases them, because
        /// PublishSignedOut and tracking need them. ResetState also clears any outstanding user,
        /// address or postal-code request.
        /// </summary>
        private void DoSignOut(bool clearSearchQuery)
        {
            string token = null;
            string username = null;

            lock (_pendingObject)
            {
                if (CanSignOut == false)
                {
                    // request in progress, sign out is not allowed
                    return;
                }

                token = EbaySettings.Instance.UserAuthTokenIaf;
                username = EbaySettings.Instance.UserName;

                EbaySettings.Instance.ClearEbayUserSettings(true);
                
                CurrentEbayUser = null;

                // no matter which version we execute, we reset the state
                ResetState();
            }

            EbayEvents.PublishSignedOut(this, token, username);

            // track analytics signed out event
            TrackingManager.Instance.TrackActivity_UserSignedOut(username);
        }

        #endregion

        /// <summary>
        /// Builds a fresh user from the stored username and publishes SignedIn before any location
        /// data arrives. It then sends GetUser when no Trading location is stored and GetAddresses
        /// when no address book location is stored, so both may be in flight at once, or neither.
        /// </summary>
        private void FinishSignedIn()
        {
            CurrentEbayUser = new EbayUser(null);
            CurrentEbayUser.Username = EbaySettings.Instance.UserName;

            EbayEvents.PublishSignedIn(this);

            // check user location from Trading
            var location = EbaySettings.Instance.UserLocation.LocationFromTrading;
            if (location == null || location.HasLocation(false) == false)
            {
                _pendingGetUserRequest = new GetUserRequest(null);
                EbayConnector.SendRequestOnThread(_pendingGetUserRequest, EbayConnector_GetUserCompleted, this);
            }

            // check user location from AddressBook
            location = EbaySettings.Instance.UserLocation.LocationFromAddressBook;
            if (location == null || location.HasLocation(false) == false)
            {
                _pendingGetAddressesRequest = new GetAddressesRequest();
                EbayConnector.SendRequestOnThread(_pendingGetAddressesRequest, EbayConnector_GetAddressesCompleted, this);
            }

        }

        /// <summary>
        /// Compares the site ISO code with the stored Trading country ignoring case, so "US" and
        /// "us" match. A mismatch such as "US" and "GB" marks the location as not tested and saves
        /// preferences in the background before returning false. Callers therefore get a side
        /// effect even when no test follows.
        /// </summary>
        protected bool CheckSiteMatch_Trading( )
        {
            // if there is no location data, there is no match
            if( EbaySettings.Instance.UserLocation.HasLocationFromTrading( false ) == false )
                return false;

            var currentSite = EbaySettings.Instance.CurrentSite.IsoCode;
            var userCountry = EbaySettings.Instance.UserLocation.LocationFromTrading.Country;

            if( string.Compare( currentSite, userCountry, StringComparison.OrdinalIgnoreCase ) != 0 )
                {
                    // the current eBay site does not match the postal code the user has provided,
                    // and has no meaning at this time.  Clear it.
                    EbaySettings.Instance.UserLocation.UpdateTestedFromTrading( false );

                    EbaySettings.Instance.SavePrefsInBackground();

                    return false;
                }
            else
                return true;
        }

        /// <summary>
        /// Same check as CheckSiteMatch_Trading, using the address book location and its tested
        /// flag.
        /// </summary>
        protected bool CheckSiteMatch_AddressBook( )
        {
            // if there is no location data, there is no match
            if( EbaySettings.Instance.UserLocation.HasLocationFromAddressBook( false ) == false )
                return false;

            var currentSite = EbaySettings.Instance.CurrentSite.IsoCode;
            var userCountry = EbaySettings.Instance.UserLocation.LocationFromAddressBook.Country;

            if( string.Compare( currentSite, userCountry, StringComparison.OrdinalIgnoreCase ) != 0 )
                {
                    // the current eBay site does not match the postal code the user has provided,
                    // and has no meaning at this time.  Clear it.
                    EbaySettings.Instance.UserLocation.UpdateTestedFromAddressBook( false );

                    EbaySettings.Instance.SavePrefsInBackground();

                    return false;
                }
            else
                return true;
        }

        /// <summary>
        /// Replacing the pending field means a reply to an earlier Trading test no longer matches
        /// and is discarded.
        /// </summary>
        protected void CheckPostalCode_Trading( string postalCode )
        {
            _pendingCheckPostalCode_Trading = FindItemsAdvancedRequest.GetPostalCodeTestRequest( postalCode );
            EbayConnector.SendRequestOnThread( _pendingCheckPostalCode_Trading, EbayConnector_CheckPostalCode_Trading, this );
        }

        /// <summary>
        /// Replacing the pending field means a reply to an earlier address book test no longer
        /// matches and is discarded.
        /// </summary>
        protected void CheckPostalCode_AddressBook( string postalCode )
        {
            _pendingCheckPostalCode_AddressBook = FindItemsAdvancedRequest.GetPostalCodeTestRequest( postalCode );
            EbayConnector.SendRequestOnThread( _pendingCheckPostalCode_AddressBook, EbayConnector_CheckPostalCode_AddressBook, this );
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Request to sign in
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        public void SignIn(string userId, string password)
        {
            // Empty input is ignored silently; no error is recorded and no event is raised.
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(password))
                return;

            // A repeated call while signing in, or while already signed in, is ignored.
            if (CanSignIn == false)
            {
                // the user might be abusing the SignIn again call
                // just ignore
                return;
            }

            DoSignIn(userId, password);
        }

        /// <summary>
        /// Request to sign out
        /// </summary>
        public void SignOut()
        {
            // Ignored while a token request is running or when no token is stored.
            if (CanSignOut == false)
                return;

            DoSignOut(true);
        }

        /// <summary>
        /// Always leads to SignInCancelled, even when nothing was in progress.
        /// </summary>
        public void CancelSignIn()
        {
            DoCancelSignIn();
        }

        /// <summary>
        /// After this, HasError is false and SignInError returns null until the next failure.
        /// </summary>
        public void ClearErrors()
        {
            SignInErrorResponse = null;
            SignInErrorException = null;
        }

        #endregion
    }
}
