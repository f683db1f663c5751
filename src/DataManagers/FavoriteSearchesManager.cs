/*
 * Keeps a cached list of the signed-in user's saved searches and keeps it current through sign-in
 * and sign-out events, a refresh alarm and network reconnects. A load is a two-step chain: a
 * GetMyEbayBuying request returns the searches, then a RetrieveFavoritesWithAttributes request
 * supplies ids and settings, which are merged in by name before the list is published. Saves,
 * removes and renames (remove, then save) update the local list and raise ListChanged, and any
 * failed server call triggers a full refetch. The list and its update time are guarded by
 * lockObject, while the two request fields mark a load in progress. Instance stays null until
 * InstanceCreator has run.
 */
using System;
using System.Collections.Generic;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Finding;
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.eBay.API.Services.FindingUser;
using eBay.Common.Shared.Logging;
using eBay.Common.Shared.Utilities;

namespace eBay.Common.eBay.DataManagers
{
    public class FavoriteSearchesManager
    {
        /// <summary>
        /// Delay passed to AlarmManager.Add after a successful load; failed loads pass 5 instead,
        /// so a normal refresh waits 48 times as long as a retry.
        /// </summary>
        const Int32 kRefreshTimeSpan = 240; // 4 * 60
        /// <summary>
        /// Every Add and Remove uses this one key, so Reset can cancel whichever refresh or retry
        /// is scheduled.
        /// </summary>
        const String kTimerName = "FavoriteRefreshAlarm";

        /// <summary>
        /// Published list; null means not yet loaded or cleared. GetFavoriteSearches hands out this
        /// same reference.
        /// </summary>
        List<FavoriteSearch> _favoriteSearches = null;
        /// <summary>
        /// Null until a load completes, and reported by HasManagerBeenSuccessful; set back to null
        /// only when ClearAndReset drops a non-null list.
        /// </summary>
        DateTime? _lastUpdateTime = null;
        /// <summary>
        /// Non-null while the first step of a load is pending; IsListLoading reads it.
        /// </summary>
        GetMyEbayBuyingRequest _getMyEbayBuyingRequest = null;
        /// <summary>
        /// Holds the first step's list until the second step's handler merges attributes into it
        /// and publishes it.
        /// </summary>
        List<FavoriteSearch> _workingFavoriteSearches = null;
        /// <summary>
        /// Non-null while the second step of a load is pending; IsListLoading reads it.
        /// </summary>
        RetrieveFavoritesWithAttributesRequest _retrieveFavoritesRequest = null;

        private object lockObject;
        
        public Boolean IsManagerActive
        {
            get
            {
                return SignedInUserManager.Instance.IsSignedIn == true;
            }
        }

        public Boolean HasManagerBeenSuccessful
        {
            get
            {
                Boolean localHasBeenSuccessful = false;

                lock( lockObject )
                {
                    localHasBeenSuccessful = _lastUpdateTime.HasValue;
                }
                return localHasBeenSuccessful;
            }
        }

        public Boolean IsListLoading
        {
            get
            {
                Boolean localIsLoading = false;
                lock( lockObject )
                {
                    // Loading while either step of the two-step fetch is pending.
                    localIsLoading = _getMyEbayBuyingRequest != null || _retrieveFavoritesRequest != null;
                }
                return localIsLoading;
            }
        }

        public Boolean HasItems
        {
            get
            {
                IReadOnlyList<FavoriteSearch> ret = this.GetFavoriteSearches();
                // True only for a loaded, non-empty list; a load that published null reads as no
                // items.
                return ret != null && ret.Count > 0;
            }
        }
        
        public event EventHandler<ListChangedEventArgs> ListChanged;
        protected void FireListChanged(ListChangedEventArgs.ReasonType reason)
        {
			LoggingManager.Instance.LogEvent( LoggingLevel.Debug, "FavoriteSearchesManager.FireListChanged" );
            // The delegate is copied first, so a handler removed between the null check and the
            // call can't leave a null to invoke.
            EventHandler<ListChangedEventArgs> local = this.ListChanged;
            if(local != null)
            {
                local(this, new ListChangedEventArgs(reason));
            }
            else
            {
                LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "FavoriteSearchesManager.FireListChanged - none registered");
            }
            
        }

        public event EventHandler<StatusEventArgs> StatusChanged;
		protected void FireStatusChanged(StatusEventArgs inArgs)
        {
			LoggingManager.Instance.LogEvent( LoggingLevel.Debug, "FavoriteSearchesManager.StatusChanged" );
            EventHandler<StatusEventArgs> local = this.StatusChanged;
            if(local != null)
            {
                local(this, inArgs);
            }
            else
            {
                LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "FavoriteSearchesManager.StatusChanged - none registered");
            }
        }

        static FavoriteSearchesManager _instance = null;
		/// <summary>
		/// Null until InstanceCreator has been called at least once.
		/// </summary>
		public static FavoriteSearchesManager Instance { get { return _instance; } }

        // Singleton creator
        public static FavoriteSearchesManager InstanceCreator()
        {
            // Creates the instance on the first call; later calls return the same object.
            if(_instance == null)
            {
                _instance = new FavoriteSearchesManager();
            }
            return _instance;
        }

        private FavoriteSearchesManager()
        {
            lockObject = new Object();
            // The subscriptions tie the list's life to the session for as long as the singleton
            // exists.
            EbayEvents.SignedIn += EbayEvents_SignedIn;
            EbayEvents.SignedOut += EbayEvents_SignedOut;
        }

		private void EbayEvents_SignedIn( object sender, EventArgs e )
        {
            // Clears first, so the previous session's list and pending requests are gone before
            // the new fetch starts.
            this.EbayEvents_SignedOut(this, null); // Clear in preparation
            FetchFavoriteSearches();
        }

		private void EbayEvents_SignedOut( object sender, EventArgs e )
        {
			ClearAndReset();
        }

        /// <summary>
        /// Subscribed only after a failed first step; on reconnect it fetches again, and that
        /// fetch's Reset removes the subscription.
        /// </summary>
        private void NetworkMonitor_NetworkStateChanged(object sender, NetworkMonitorEventArgs inArgs)
        {
			LoggingManager.Instance.LogGeneric (LoggingLevel.Debug, this, "FavoritesManager NetworkMonitor_NetworkStateChanged called");
			if (inArgs.IsConnected)
            {
                FetchFavoriteSearches();
            }
        }

        protected void ClearAndReset()
        {
            // Resets even while the list is null, so a first load still pending is cancelled.
            Reset();
            // Clear is raised only when a list existed, so listeners aren't told about clearing
            // nothing.
            if(_favoriteSearches != null)
            {
                _favoriteSearches.Clear();
                _favoriteSearches = null;
                _lastUpdateTime = null;
                FireListChanged(ListChangedEventArgs.ReasonType.Clear);
            }
        }

        protected void Reset()
        {
            // The alarm and the reconnect handler are removed before requests are cancelled, so no
            // scheduled retry can start a fetch after this point.
            AlarmManager.Instance.Remove(kTimerName);
            NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;

            // Read before the request fields are replaced, so Finished is sent only when a load
            // was actually pending, pairing it with the earlier Loading.
            Boolean wasLoading = this.IsListLoading;

            _getMyEbayBuyingRequest = (GetMyEbayBuyingRequest)ApiRequest.CancelRequest(_getMyEbayBuyingRequest);
            _retrieveFavoritesRequest = (RetrieveFavoritesWithAttributesRequest)ApiRequest.CancelRequest(_retrieveFavoritesRequest);

            if (wasLoading)
            {
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, null));
            }
        }

        
        protected void AddFavoriteToList( FavoriteSearch inFavorite )
        {
            // A null favorite is ignored, so this path never adds null entries.
            if( inFavorite == null )
            {
                return;
            }
            
            lock( lockObject )
            {
                // Created on demand, so a save can add the first entry even when no list was
                // loaded or it was cleared.
                if( _favoriteSearches == null )
                {
                    _favoriteSearches = new List<FavoriteSearch>();
                }
                _favoriteSearches.Add( inFavorite );
            }
        }

        // Returns whether this favorite was in the list - method assumes no duplicates
        protected Boolean DeleteFavoriteFromList( FavoriteSearch inFavorite )
        {
        	// Returns false when there is no list or no favorite, without taking the lock.
        	if(_favoriteSearches == null || inFavorite == null)
        	{
        		return false;
        	}
        	FavoriteSearch searchForFavorite = null;
            lock( lockObject )
            {
                // First find
                foreach (FavoriteSearch checkFavorite in _favoriteSearches)
                {
                    // The loop doesn't stop at a match, so with several matches the last one is
                    // removed, and each call removes at most one entry.
                    if (checkFavorite.specialCompare(inFavorite))
                    {
                        searchForFavorite = checkFavorite;
                    }
                }

                // Then remove
                if( searchForFavorite != null)
                {
                    _favoriteSearches.Remove( searchForFavorite );
                }
            }
            if (searchForFavorite == null)
            {
                return false;
            }
            return true;
        }

		/// <summary>
		/// Each entry of the second list fills the first entry in the first list that has a null
		/// SearchId and the same name (case-sensitive), changing that object in place. For example,
		/// first [A(no id), B(no id)] and second [B(id 7)] gives B id 7 and leaves A without one.
		/// If the copied id is itself null, that entry can be matched again by a later one.
		/// </summary>
		protected void ResolveFavorites( List<FavoriteSearch> inFirstList, List<FavoriteSearch> inSecondList )
		{
			foreach(FavoriteSearch tSearch in inSecondList)
			{
				Boolean resolved = false;
				for(Int32 i = 0; i < inFirstList.Count && resolved == false; i++) // no linq because we want to change the entry!
				{
					FavoriteSearch oSearch = inFirstList[i];
					if(oSearch.SearchId == null && oSearch.SearchName == tSearch.SearchName)
					{
						oSearch.SearchId = tSearch.SearchId;
						oSearch.CreateDate = tSearch.CreateDate;
						oSearch.SearchFrequency = tSearch.SearchFrequency;
						oSearch.EmailMe = tSearch.EmailMe;
						resolved = true;
					}
				}
			}
		}
        
        protected void FetchFavoriteSearches()
        {
            // Reset cancels any pending load and scheduled alarm, so only one fetch chain runs at
            // a time. When signed out, the method stops after cancelling and never sends Loading.
            Reset();

			if (IsManagerActive == false)
            {
				return;
            }
            
            // Loading is sent before the request. The matching Finished comes from one of the
            // completion handlers or from a later Reset.
            FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Loading, null));
            _getMyEbayBuyingRequest = GetMyEbayBuyingRequest.CreateForFavoriteSearches();
            EbayConnector.SendRequestOnThread( _getMyEbayBuyingRequest, EbayConnector_GetMyEbayBuyingRequest_Completed, this );
        }

        protected void EbayConnector_GetMyEbayBuyingRequest_Completed(ApiResponse response)
        {
			// Responses that IsResponseCurrent doesn't match to the pending first-step request are
			// dropped without touching any state.
			if (ApiResponse.IsResponseCurrent(response, _getMyEbayBuyingRequest) == false)
            {
				return;
            }
			Boolean HasNotifiedLoadingCompleted = false;
            ApiResponse errorResponse = null;
            try
            {
                if(response.Success())
                {
                    GetMyEbayBuyingResponse findFavoriteResponse = response as GetMyEbayBuyingResponse;
                    // A non-empty list needs the second step. A null or empty list is published at
                    // once and the refresh alarm is scheduled.
                    if(findFavoriteResponse.FavoriteSearches != null && findFavoriteResponse.FavoriteSearches.Count > 0)
                    {
                        _workingFavoriteSearches = findFavoriteResponse.FavoriteSearches;
                        // Now make the next part of the call for the retrieved items
                        _retrieveFavoritesRequest = new RetrieveFavoritesWithAttributesRequest();
						EbayConnector.SendRequestOnThread( _retrieveFavoritesRequest, EbayConnector_RetrieveFavoritesRequest_Completed, this );
                    }
                    else
                    {
                        lock( lockObject )
                        {
                            // This may publish null when the response had no list;
                            // HasManagerBeenSuccessful is then true while HasItems is false.
                            _favoriteSearches = findFavoriteResponse.FavoriteSearches;
                            _lastUpdateTime = DateTime.Now;
                        }
						// Removes any alarm under the key before scheduling, so only the new
						// refresh stays under that name.
						AlarmManager.Instance.Remove( kTimerName );
						AlarmManager.Instance.Add( kTimerName, AlarmRangCallback, kRefreshTimeSpan, 0 );
						HasNotifiedLoadingCompleted = true;
                    }
                }
                else
                {
                    // On failure a retry is scheduled after 5 and also on reconnect. Removing the
                    // handler before adding it keeps it attached at most once.
                    errorResponse = response; // In case of failure report the network error
                    AlarmManager.Instance.Add( kTimerName, AlarmRangCallback, 5, 0 );
                    NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                    NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
                }
            }
			catch
            {
                // Exceptions get the same retry, but errorResponse stays null, so the Finished
                // status carries no error.
                AlarmManager.Instance.Add( kTimerName, AlarmRangCallback, 5, 0 );
                NetworkMonitor.Instance.NetworkStateChanged -= NetworkMonitor_NetworkStateChanged;
                NetworkMonitor.Instance.NetworkStateChanged += NetworkMonitor_NetworkStateChanged;
            }
            finally
            {
                // Cleared on every path, so IsListLoading no longer counts the first step.
                _getMyEbayBuyingRequest = null;
                if(HasNotifiedLoadingCompleted)
				{
					FireListChanged(ListChangedEventArgs.ReasonType.Load);
				}
                // When the second step was started, Finished is left to its handler; otherwise it
                // is sent here, with the failed response when there was one.
                if (_retrieveFavoritesRequest == null)
                {
                    FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, errorResponse));
                }
            }
        }

        protected void EbayConnector_RetrieveFavoritesRequest_Completed(ApiResponse response)
        {
			LoggingManager.Instance.LogGeneric (LoggingLevel.Debug, this, "Favorites RetrieveFavoritesWithAttributesRequestCompleted");

            // Replies that don't match the pending second-step request are dropped, the same way
            // as in the first step.
            if (ApiResponse.IsResponseCurrent(response, _retrieveFavoritesRequest) == false)
            {
                return;
            }
			

			try
			{
				if(response.Success())
				{
					RetrieveFavoritesWithAttributesResponse favoritesResponse = response as RetrieveFavoritesWithAttributesResponse;
					
					// Blend another response into the first
					if(favoritesResponse.FavoriteList != null)
					{
						lock( lockObject )
	                    {
							// Ids, dates, frequency and email settings are copied field by field
							// into the working list's objects.
							ResolveFavorites(_workingFavoriteSearches, favoritesResponse.FavoriteList);
	                    }
						
						// The response's list can be cleared after the merge, because the values
						// now live in the working list's objects.
						favoritesResponse.FavoriteList.Clear();
					}
				}
			}
			catch
            {
			}
            finally
            {
                // Runs on success, failure and exception alike, so a failed second step still
                // publishes the first step's list with its entries left unresolved.
                lock( lockObject )
                {
                    _favoriteSearches = _workingFavoriteSearches;
                    _workingFavoriteSearches = null;
                    _lastUpdateTime = DateTime.Now;
                }
                // Cleared before the events fire, so listeners that check IsListLoading see the
                // load as finished.
                _retrieveFavoritesRequest = null;
                FireListChanged(ListChangedEventArgs.ReasonType.Load);
                FireStatusChanged(new StatusEventArgs(StatusEventArgs.StatusType.Finished, null));
            }
        }

        /// <summary>
        /// Callers get the raw response for save, remove and rename, whether it succeeded or
        /// failed.
        /// </summary>
        public delegate void FavoriteActionCallback(ApiResponse response);
        protected void SaveFavoriteSearch( FavoriteSearch tFavorite, FavoriteActionCallback saveDelegate )
        {
            SaveFavoriteRequest saveItemRequest = new SaveFavoriteRequest();
            saveItemRequest.Favorite = tFavorite;
            // The callback travels on the request, so the single shared completion handler can get
            // it back from response.Request.
            saveItemRequest.SenderObject = saveDelegate;
			EbayConnector.SendRequestOnThread(saveItemRequest, EbayConnector_SaveFavoriteRequest_Completed, this);
        }

        protected void EbayConnector_SaveFavoriteRequest_Completed(ApiResponse response)
        {
            // Now handle delegate call if necessary
        	if(response == null)
        	{
        		// A null response is dropped without calling the callback.
        		return;
        	}
        	SaveFavoriteRequest saveRequest = response.Request as SaveFavoriteRequest;
			if( saveRequest != null && saveRequest.SenderObject != null )
			{
				FavoriteActionCallback callbackDelegate = saveRequest.SenderObject as FavoriteActionCallback;
				if( callbackDelegate != null)
				{
					// The caller's callback runs before the list is updated, on success and on
					// failure.
					callbackDelegate( response );
				}
			}
			
			if(response.Success() == false)
            {
                // On failure the whole list is fetched again instead of rolling anything back.
                FetchFavoriteSearches();
                return;
            }
			SaveFavoriteResponse saveResponse = response as SaveFavoriteResponse;
			// The server-assigned id is copied onto the favorite before it goes into the list.
			saveRequest.Favorite.SearchId = saveResponse.SearchId;
			AddFavoriteToList( saveRequest.Favorite );
			FireListChanged(ListChangedEventArgs.ReasonType.ItemAdd);
        }

        protected void DeleteFavoriteSearch( FavoriteSearch inFavorite, FavoriteActionCallback removeDelegate )
        {
            // The entry is removed locally and ItemRemove is raised before the server request is
            // sent. The return value is ignored, so the event fires even if the entry wasn't in
            // the list.
            this.DeleteFavoriteFromList(inFavorite);
			FireListChanged(ListChangedEventArgs.ReasonType.ItemRemove);
            
            RemoveFavoriteRequest removeItemRequest = new RemoveFavoriteRequest();
            removeItemRequest.Favorite = inFavorite;
            removeItemRequest.SenderObject = removeDelegate;
			EbayConnector.SendRequestOnThread(removeItemRequest, EbayConnector_RemoveFavoriteRequest_Completed, this);
        }

        protected void EbayConnector_RemoveFavoriteRequest_Completed(ApiResponse response)
        {
        	if(response == null)
        	{
        		return;
        	}
        	RemoveFavoriteRequest removeRequest = response.Request as RemoveFavoriteRequest;
			if( removeRequest != null && removeRequest.SenderObject != null )
			{
				FavoriteActionCallback callbackDelegate = removeRequest.SenderObject as FavoriteActionCallback;
				if( callbackDelegate != null)
				{
					callbackDelegate( response );
				}
			}
			
			if(response.Success() == false)
            {
                // A failed removal refetches, which brings the entry back from the server's list.
                FetchFavoriteSearches();
            }
        }

        protected void DeleteThenSaveFavoriteSearch(FavoriteSearch inDeleteFavorite, FavoriteSearch inSaveFavorite, FavoriteActionCallback saveDelegate)
        {
            // Rename: local removal now, then a server remove, then a server save in the second
            // part; ItemReplace is raised only after the save succeeds.
            this.DeleteFavoriteFromList(inDeleteFavorite);
            
            RemoveFavoriteRequest removeItemRequest = new RemoveFavoriteRequest();
            removeItemRequest.Favorite = inDeleteFavorite;
            // The tuple carries the old favorite, the new favorite and the callback through both
            // requests.
            removeItemRequest.SenderObject = new Tuple<FavoriteSearch, FavoriteSearch, FavoriteActionCallback>(inDeleteFavorite, inSaveFavorite, saveDelegate);
            EbayConnector.SendRequestOnThread(removeItemRequest, EbayConnector_DeleteAndSavePart1Request_Completed, this);
        }

        protected void EbayConnector_DeleteAndSavePart1Request_Completed(ApiResponse response)
        {
            if( response == null)
            {
                return;
            }

            RemoveFavoriteRequest removeRequest = response.Request as RemoveFavoriteRequest;
            Tuple<FavoriteSearch, FavoriteSearch, FavoriteSearchesManager.FavoriteActionCallback> requestDetails = removeRequest.SenderObject as Tuple<FavoriteSearch, FavoriteSearch, FavoriteSearchesManager.FavoriteActionCallback>;
            
            // If the remove fails, the callback gets the remove response, the save is never sent
            // and the list is refetched.
            if (response.Success() == false)
            {
                if (requestDetails != null && requestDetails.Item3 != null)
                {
                    FavoriteActionCallback callbackDelegate = requestDetails.Item3;
                    if (callbackDelegate != null)
                    {
                        callbackDelegate(response);
                    }
                }

                FetchFavoriteSearches();
                return;
            }
            
            // After a successful remove the callback isn't called here; it is called once from the
            // second part with the save response.
            if (requestDetails != null && requestDetails.Item2 != null)
            {
                SaveFavoriteRequest saveItemRequest = new SaveFavoriteRequest();
                saveItemRequest.Favorite = requestDetails.Item2;
                // The same tuple is passed on, so the second part can get the new favorite and the
                // callback.
                saveItemRequest.SenderObject = requestDetails;
                EbayConnector.SendRequestOnThread(saveItemRequest, EbayConnector_DeleteAndSavePart2Request_Completed, this);
            }
        }

        protected void EbayConnector_DeleteAndSavePart2Request_Completed(ApiResponse response)
        {
            if (response == null)
            {
                return;
            }
            
            // Now handle delegate call if necessary
            SaveFavoriteRequest saveRequest = response.Request as SaveFavoriteRequest;
            Tuple<FavoriteSearch, FavoriteSearch, FavoriteSearchesManager.FavoriteActionCallback> requestDetails = saveRequest.SenderObject as Tuple<FavoriteSearch, FavoriteSearch, FavoriteSearchesManager.FavoriteActionCallback>;
            if (requestDetails != null && requestDetails.Item3 != null)
            {
                FavoriteActionCallback callbackDelegate = requestDetails.Item3;
                if (callbackDelegate != null)
                {
                    callbackDelegate(response);
                }
            }

            // A failed save after a successful remove leaves the old search gone, and the refetch
            // shows that state.
            if (response.Success() == false)
            {
                FetchFavoriteSearches();
                return;
            }
            SaveFavoriteResponse saveResponse = response as SaveFavoriteResponse;

            // This is the object built in the public rename overload; it gets its server id and is
            // added to the list.
            FavoriteSearch itemToSave = requestDetails.Item2;
            itemToSave.SearchId = saveResponse.SearchId;
            AddFavoriteToList(itemToSave);

            FireListChanged(ListChangedEventArgs.ReasonType.ItemReplace);
        }



        /// <summary>
        /// Returns the live list reference, not a copy; the lock covers only the read of the field.
        /// </summary>
        public IReadOnlyList<FavoriteSearch> GetFavoriteSearches()
        {
            List<FavoriteSearch> retval = null;
            lock (lockObject)
            {
                retval = _favoriteSearches;
            }
            return retval;
        }

        // For creating a new favorite search without deleting another saved search
        public void SaveFavoriteSearch(String inName, Boolean inNotifyIfNewItems, FindingParameters inParameters, FavoriteActionCallback saveDelegate)
        {
        	// Invalid input returns silently, and the callback is not called.
        	if(String.IsNullOrEmpty(inName) == true || inParameters == null)
        	{
        		return;
        	}
            
            FavoriteSearch favorite = new FavoriteSearch(inName, inNotifyIfNewItems, inParameters);
            SaveFavoriteSearch(favorite, saveDelegate);
        }

        // For renaming an existing favorite search - takes in old favorite and new name - and callback
        public void SaveFavoriteSearch(String inName, Boolean inNotifyIfNewItems, FindingParameters inParameters, FavoriteSearch inDeleteFavorite, FavoriteActionCallback saveDelegate)
        {
        	// A rename needs an old entry with both a name and an id; otherwise nothing is sent
        	// and the callback is not called.
        	if (String.IsNullOrEmpty(inName) == true ||
        		inParameters == null ||
        		inDeleteFavorite == null ||
        		String.IsNullOrEmpty(inDeleteFavorite.SearchName) == true ||
        		String.IsNullOrEmpty(inDeleteFavorite.SearchId) == true)
        	{
        		return;
        	}

            FavoriteSearch favorite = new FavoriteSearch(inName, inNotifyIfNewItems, inParameters);

            DeleteThenSaveFavoriteSearch(inDeleteFavorite, favorite, saveDelegate);
        }

        // Deletes a saved search
        public void RemoveFavoriteSearch(FavoriteSearch inFavorite, FavoriteActionCallback removeDelegate)
        {
        	// A favorite with neither a name nor an id is ignored.
        	if( inFavorite == null || 
        		(String.IsNullOrEmpty(inFavorite.SearchName) && String.IsNullOrEmpty(inFavorite.SearchId)))
        	{
        		return;
        	}

            DeleteFavoriteSearch(inFavorite, removeDelegate);
        }

		// The only name checked is the delete search - we allow immediate restoration of the favorite delete search
		public Boolean ValidateFavoriteSearchName( String inName, String inDeleteSearch = null )
		{
            lock( lockObject )
            {
                // Allow restorable delete searches
                if( String.IsNullOrEmpty(inDeleteSearch) == false && inName.Equals(inDeleteSearch, StringComparison.OrdinalIgnoreCase) == true )
                {
                    return true;
                }

                if( _favoriteSearches != null)
                {
                    foreach( FavoriteSearch checkFavorite in _favoriteSearches )
                    {
                        // Any loaded name that matches case-insensitively rejects it, so "shoes"
                        // fails when "Shoes" exists; with no list loaded every name passes.
                        if (checkFavorite.SearchName.Equals(inName, StringComparison.OrdinalIgnoreCase) == true)
                            return false;
                    }
                }
            }

            return true;
		}

        // Retrieves in background
        public void AlarmRangCallback(AlarmManagerEventArgs e)
        {
			// Skips the alarm while a load is pending, because FetchFavoriteSearches would
			// otherwise cancel it through Reset and start again.
			if (IsListLoading == true)
            {
				return;
            }
            FetchFavoriteSearches();
        }

        // Retrieves Immediately
        public void Refresh()
        {
			// Same guard as the alarm, so an explicit refresh doesn't restart a load that is
			// already running.
			if (IsListLoading == true)
            {
				return;
            }
            FetchFavoriteSearches();
        }
    }
}
