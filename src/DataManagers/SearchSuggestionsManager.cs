/*
 * Caches autocomplete suggestion lists by lowercased key and delivers them to listeners through
 * one static event. Suggest first checks the cache using the first four characters of the query.
 * On a miss it sends a request on another thread, and the completion handler stores the returned
 * set and raises the event. Keys are kept in recency order so the cache can be trimmed once it
 * grows past thirty entries, and a site change empties the cached lists. InstanceCreator must run
 * once before Instance returns anything but null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Other;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.Shared.Logging;

namespace eBay.Common.eBay.DataManagers
{
    public class SearchSuggestionsManager
    {
        /*
         * Event for a new autofill suggestion list
         * */
        public static event EventHandler<SearchSuggestionsEventArgs> SearchSuggestionsReady;

        /// <summary>
        /// The handler is copied to a local before the null check so the list checked is the same
        /// one invoked. Listeners receive the manager as sender, and the caller's object travels
        /// inside the event args.
        /// </summary>
        public void FireSearchSuggestionsReady(object senderObject, string keywords, string[] suggestions)
        {
            LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "SearchSuggestionManager.SearchSuggestionsReady");
            EventHandler<SearchSuggestionsEventArgs> handler = SearchSuggestionsReady;
            if (handler != null)
            {
                handler(this, new SearchSuggestionsEventArgs(senderObject, keywords, suggestions));
            }
            else LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "SearchSuggestionManager.SearchSuggestionsReady - none registered");
        }

        private static SearchSuggestionsManager _instance;
        public static SearchSuggestionsManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Lazily creates the single instance without locking, so the first call is expected to
        /// happen before concurrent use.
        /// </summary>
        public static SearchSuggestionsManager InstanceCreator()
        {
            if (_instance == null) _instance = new SearchSuggestionsManager();

            return _instance;
        }

        private SearchSuggestionsManager()
        {
            SuggestionsDictionary = new Dictionary<string, string[]>();
            OrderedKeyList = new List<string>();
            // Lists cached for one site do not apply to another, so a site change drops them.
            EbayEvents.SiteChanged += this.EbayEvents_SiteChanged;
        }

        private void EbayEvents_SiteChanged(object sender, EventArgs e)
        {
            lock (SuggestionsDictionary)
            {
                SuggestionsDictionary.Clear();
            }
        }

        /// <summary>
        /// When the list passes 30 keys, entries are evicted until fewer than 30 - 5 = 25 remain.
        /// </summary>
        private const int kSuggestionsDictionarySizeLimit = 30;
        private const int kSuggestionsDictionaryRange = 5;
        

        protected Dictionary<string, string[]> SuggestionsDictionary;
        protected List<string> OrderedKeyList;

        /// <summary>
        /// A failed or mistyped response still raises the event, with null suggestions, so the
        /// caller is not left waiting. A response whose set or key is missing or empty raises
        /// nothing.
        /// </summary>
        protected void EbayConnector_GetAutoCompleteSuggestionsRequest_Completed(ApiResponse response)
        {
            GetAutoCompleteSuggestionsResponse suggestionsResponse = response as GetAutoCompleteSuggestionsResponse;
            GetAutoCompleteSuggestionsRequest requestTemp = response.Request as GetAutoCompleteSuggestionsRequest;
            if (suggestionsResponse != null)
            {
                AutoCompleteSet suggestionSet = suggestionsResponse.Suggestions;

                if (suggestionSet != null && suggestionSet.Key != null && suggestionSet.Key.Length > 0)
                {
                    lock (SuggestionsDictionary)
                    {
                        // Stored under the key the server returned, lowercased, not under the
                        // keyword that was sent.
                        ProcessSuggestions(suggestionSet.Key.ToLower(), suggestionSet.WordSuggestions);
                    }
                    // Raised outside the lock so listener code never runs while the cache is held.
                    FireSearchSuggestionsReady(requestTemp.SenderObject, requestTemp.Keyword, suggestionSet.WordSuggestions);
                }
            }
            else
            {
                //we failed so return nothing
                FireSearchSuggestionsReady(requestTemp.SenderObject, requestTemp.Keyword, null);
            }
        }

        /// <summary>
        /// Index 0 holds the most recently used key and the last index holds the least recent; a
        /// repeated key is moved rather than duplicated.
        /// </summary>
        protected void UpdateListOrder(string inKey)
        {
            int foundIndex = OrderedKeyList.IndexOf(inKey);
            if (foundIndex >= 0)
            {
                OrderedKeyList.RemoveAt(foundIndex);
            }
            OrderedKeyList.Insert(0, inKey);
        }

        /// <summary>
        /// Callers hold the SuggestionsDictionary lock. Example: adding a 31st key evicts from the
        /// end, dropping the seven oldest keys, and stops once 24 remain.
        /// </summary>
        protected void ProcessSuggestions(string inKey, string[] inWordSuggestions)
        {
            SuggestionsDictionary[inKey] = inWordSuggestions;
            UpdateListOrder(inKey);

            if (OrderedKeyList.Count > kSuggestionsDictionarySizeLimit)
            {
                bool found = false;

                while (!found)
                {
                    int topIndex = OrderedKeyList.Count - 1;
                    string keyTemp = OrderedKeyList[topIndex];

                    if (OrderedKeyList.Count < (kSuggestionsDictionarySizeLimit - kSuggestionsDictionaryRange))
                    {
                        found = true;
                    }
                    else
                    {
                        // The key just added sits at the front, so this guard stops eviction if it
                        // ever becomes the last one left to remove.
                        if (inKey == keyTemp)
                        {
                            found = true;
                        }
                        else
                        {
                            SuggestionsDictionary.Remove(keyTemp);
                            OrderedKeyList.RemoveAt(topIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no autofill version is known, when keywords is null or empty, or on a
        /// cache miss.
        /// </summary>
        public string[] GetImmediateSuggestions(string keywords)
        {
            //check to see AutoFill data verison is present
            string autoFillVersionTemp = DcsManager.Instance.AutofillVersion;
            if (string.IsNullOrEmpty(autoFillVersionTemp) || string.IsNullOrEmpty(keywords)) return null;

            //make sure the keyword lookup string is only 4 charaters long
            int endIndex = keywords.Length;
            // Example: "Cameras" is looked up as "came" and "ab" as "ab". The substring is
            // lowercased before the lookup.
            if (endIndex >= 4) endIndex = 4;
            string keywordPart = keywords.Substring(0, endIndex);

            //see if a list is immediately available and, if so, return it
            string[] suggestionsTemp;
            lock (SuggestionsDictionary)
            {
                if (SuggestionsDictionary.TryGetValue(keywordPart.ToLower(), out suggestionsTemp))
                {
                    // A hit refreshes the key's recency so often-used prefixes survive trimming.
                    UpdateListOrder(keywordPart.ToLower());
                    LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, "GetImmediateSuggestions: immediate results");
                    return suggestionsTemp;
                }
            }

            LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, "GetImmediateSuggestions: no immediate results");
            return null;
        }

        public void Suggest(object senderObject, string keywords)
        {
            string[] immediateSuggestionsTemp = GetImmediateSuggestions(keywords);
            if (immediateSuggestionsTemp != null)
            {
                FireSearchSuggestionsReady(senderObject, keywords, immediateSuggestionsTemp);
                return;
            }

			LoggingManager.Instance.LogGeneric(LoggingLevel.Debug, this, "Suggest: no immediate results - making call");

            // The request carries the full keywords and the current autofill version. The cache
            // entry comes from the key in the response.
            GetAutoCompleteSuggestionsRequest requestTemp = new GetAutoCompleteSuggestionsRequest(keywords, DcsManager.Instance.AutofillVersion);
            requestTemp.SenderObject = senderObject;
            EbayConnector.SendRequestOnThread(requestTemp, EbayConnector_GetAutoCompleteSuggestionsRequest_Completed, this);
        }

        public void ClearSuggestions()
        {
            lock (SuggestionsDictionary)
            {
                SuggestionsDictionary.Clear();
            }
        }
    }

    /// <summary>
    /// Carries the object that asked, the keyword as given and the suggestions, which are null when
    /// the request failed.
    /// </summary>
    public class SearchSuggestionsEventArgs : EventArgs
    {

        public SearchSuggestionsEventArgs()
            : base()
        { }

        public SearchSuggestionsEventArgs(object senderObject, string keyword, string[] wordSuggestions)
            : base()
        {
            this.SenderObject = senderObject;
            this.Keyword = keyword;
            this.WordSuggestions = wordSuggestions;
        }

        public object SenderObject
        {
            get;
            set;
        }

        public string Keyword
        {
            get;
            set;
        }

        public string[] WordSuggestions
        {
            get;
            set;
        }
    }
}
