/*
 * Caches recently fetched user profiles, newest first, each tagged with the time it was stored, up
 * to a fixed count. GetUserProfile serves a profile from a fresh cache entry by copying it onto
 * the caller's user object. Otherwise it drops any expired entry and sends a GetUserProfileRequest
 * on another thread. The completion handler updates the caller's user from the response, caches it
 * and reports through the caller's callback, where a null Response means success. _listLock guards
 * the shared list between callers and the request thread.
 */
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Shopping;
using eBay.Common.eBay.API.Models;
using eBay.Common.Shared.Logging;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace eBay.Common.eBay.DataManagers
{
    #region Recent User Manager Section
    public class RecentUserManager
    {
        private const int kDefaultRecentUserCountLimit = 10;
        /// <summary>
        /// An entry counts as expired two days after it was stored: one cached at 10:00 is reused
        /// until 10:00 two days later and refetched after that.
        /// </summary>
        readonly TimeSpan kDefaultExpiration = new TimeSpan(2, 0, 0, 0);

        /// <summary>
        /// The argument's Response is null on success and holds the failed response otherwise.
        /// </summary>
        public delegate void UserProfileReady(RecentUserManagerEventArgs eventArgs);

        private int _listLimit;
        private LinkedList<Tuple<DateTime, EbayUser>> _recentUserList;
        private object _listLock;

        private static RecentUserManager _instance;
        public static RecentUserManager Instance
        {
            get { return _instance; }
        }

        public static RecentUserManager InstanceCreator(int inMaxListSize = kDefaultRecentUserCountLimit)
        {
            if (_instance == null)
            {
                _instance = new RecentUserManager(inMaxListSize);
            }

            return _instance;
        }

        private RecentUserManager(int inMaxListSize)
        {
            // Sizes outside 1 to 50 fall back to 10, so 5 is kept while 0 or 60 become 10.
            if ((inMaxListSize < 1) || (inMaxListSize > 50))
            {
                inMaxListSize = kDefaultRecentUserCountLimit;
            }

            _listLimit = inMaxListSize;
            _listLock = new object();

            if (_recentUserList == null)
            {
                _recentUserList = new LinkedList<Tuple<DateTime, EbayUser>>();
            }
        }

        /// <summary>
        /// When the username is empty, nothing is sent and the callback is never invoked.
        /// </summary>
        protected void CallGetUserProfile(EbayUser inUser, UserProfileReady inCallback)
        {
            if ((inUser != null) && (string.IsNullOrEmpty(inUser.Username) == false))
            {
                GetUserProfileRequest request = new GetUserProfileRequest(inUser.Username);

                // The user and the callback travel with the request, so the shared completion
                // handler can reach both.
                request.SenderObject = new Tuple<EbayUser, UserProfileReady>(inUser, inCallback);
                request.IncludeDetails = true;
                request.IncludeFeedbackHistory = true;

                EbayConnector.SendRequestOnThread(request, new EbayConnector.RequestCompleted(EbayConnector_GetUserProfileRequestCompleted), this);
            }
        }

        protected void EbayConnector_GetUserProfileRequestCompleted(ApiResponse response)
        {
            GetUserProfileResponse userProfileResponse = response as GetUserProfileResponse;

            Tuple<EbayUser, UserProfileReady> inTuple = userProfileResponse.Request.SenderObject as Tuple<EbayUser, UserProfileReady>;

            EbayUser inUser = inTuple.Item1;

            // On success the caller's own EbayUser object is updated and cached with the current
            // time, so the cache holds the same instance the caller keeps.
            if (ApiResponse.IsResponseSuccess(response))
            {
                userProfileResponse.UpdateEbayUser(inUser);
                AddToRecentUserList(inUser);

                if (inTuple.Item2 != null)
                {
                    inTuple.Item2(new RecentUserManagerEventArgs());
                }
            }
            else if (inTuple.Item2 != null)
            {
                inTuple.Item2(new RecentUserManagerEventArgs(response));
            }
        }

        /// <summary>
        /// A null user is answered at once with an argument that carries no response, the same
        /// shape as a success.
        /// </summary>
        public void GetUserProfile(EbayUser inUser, UserProfileReady inCallback)
        {
            if (inUser == null)
            {
                if (inCallback != null)
                {
                    inCallback(new RecentUserManagerEventArgs());
                }
                return;
            }

            Tuple<DateTime, EbayUser> inOldUserNode;

            lock (_listLock)
            {
                inOldUserNode = null;

                foreach (var inItem in _recentUserList)
                {
                    if (inItem.Item2.Username == inUser.Username)
                    {
                        // Freshness is measured from when the entry was cached; moving the entry
                        // to the front below does not renew its timestamp.
                        if (inItem.Item1 + kDefaultExpiration > DateTime.Now)
                        {
                            inUser.PartialCopy(inItem.Item2);

                            // Changing the list inside the foreach works here only because the
                            // method returns before the enumerator moves on; an expired match is
                            // instead remembered and removed after the loop. The callback below
                            // runs while _listLock is still held.
                            _recentUserList.Remove(inItem);
                            _recentUserList.AddFirst(inItem);

                            if (inCallback != null)
                            {
                                inCallback(new RecentUserManagerEventArgs());
                            }
                            return;
                        }

                        //we save this node as expired and will remove it later
                        inOldUserNode = inItem;
                    }
                }

                // If several expired entries share the username, only the last one seen is
                // removed.
                if (inOldUserNode != null)
                {
                    _recentUserList.Remove(inOldUserNode);
                }
            }

            // Reached for a missing or expired entry, and runs outside the lock.
            CallGetUserProfile(inUser, inCallback);
        }

        /// <summary>
        /// Adds a new head node even when the username is already cached; with the default limit of
        /// 10, the 11th add drops the oldest entry.
        /// </summary>
        public void AddToRecentUserList(EbayUser inUser)
        {
            if ((inUser == null) || (string.IsNullOrEmpty(inUser.Username) == true))
            {
                return;
            }

            lock (_listLock)
            {
                if (_recentUserList == null)
                {
                    _recentUserList = new LinkedList<Tuple<DateTime, EbayUser>>();
                }

                Tuple<DateTime, EbayUser> newTuple = new Tuple<DateTime, EbayUser>(DateTime.Now, inUser);

                _recentUserList.AddFirst(newTuple);

                while (_recentUserList.Count > _listLimit)
                {
                    _recentUserList.RemoveLast();
                }
            }
        }

        /// <summary>
        /// Requests still in flight add their users to the list again after a clear.
        /// </summary>
        public void ClearRecentUserList()
        {
            lock (_listLock)
            {
                if ((_recentUserList != null) && (_recentUserList.Count > 0))
                {
                    _recentUserList.Clear();
                }
            }
        }
    }

    public class RecentUserManagerEventArgs : EventArgs
    {
        public ApiResponse Response { get; set; }

        /// <summary>
        /// With both constructors present, new RecentUserManagerEventArgs() binds to this
        /// parameterless one; Response stays null either way, which callers read as success.
        /// </summary>
        public RecentUserManagerEventArgs() { }

        public RecentUserManagerEventArgs(ApiResponse inResponse = null)
        {
            Response = inResponse;
        }
    }
    #endregion Recent User Manager Section
}
