/*
 * Keeps a bounded, newest-first cache of pairs of item ID and high-resolution picture URL, and
 * uses it to fill ThumbPictureUrlHighRes on MyEbayItem objects. GetItemPictureUrls looks at the
 * head of a caller's list and copies cached URLs straight onto those items. It batches the misses
 * into one GetMultipleItemsRequest, which is sent on another thread. The completion handler stores
 * each returned pair in the cache, writes the URL onto the matching requested items, then raises
 * HighResUrlAvailable with the returned IDs. Every access to the shared linked list takes
 * _listLock, because lookups come from callers while additions arrive on the request thread.
 */
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Shopping;
using eBay.Common.eBay.API.Models;
using eBay.Common.Shared.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace eBay.Common.eBay.DataManagers
{
    #region Picture URL Manager Section
    public class PictureUrlManager
    {
        /// <summary>
        /// Fallback cache size, used when the constructor receives a value outside 1 to 100.
        /// </summary>
        private const int kDefaultPictureUrlCountLimit = 50;
        private const int kDefaultNumberToFetchPerList = 5; //use this number as the max number of images fetchi at a time
        private int _listLimit;
        /// <summary>
        /// Pairs of item ID (Item1) and picture URL (Item2), with the newest at the head;
        /// AddToPictureUrlList trims the tail so Count never exceeds _listLimit.
        /// </summary>
        private LinkedList<Tuple<string, string>> _pictureUrlList;
        private object _listLock;

        public event EventHandler<PictureUrlEventArgs> HighResUrlAvailable;

        /// <summary>
        /// The payload is built from Item1 of each pair, so listeners get the item IDs whose URLs
        /// came back, not the URLs; nothing is raised for a null or empty list or when no handler
        /// is attached.
        /// </summary>
        protected void FireHighResUrlAvailable(List<Tuple<string, string>> inTupleList)
        {
            LoggingManager.Instance.LogEvent(LoggingLevel.Debug, "HighResUrlAvailable");

            if ((HighResUrlAvailable != null) && (inTupleList != null) && (inTupleList.Count > 0))
            {
                List<string> itemIdList = new List<string>();

                foreach (var inTuple in inTupleList)
                {
                    itemIdList.Add(inTuple.Item1);
                }
                HighResUrlAvailable(this, new PictureUrlEventArgs(itemIdList));
            }
        }

        //private constructor plus static kind of forces it to be a singleton
        private static PictureUrlManager _instance;
        public static PictureUrlManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Only the first call creates the instance, so inMaxListSize is ignored on later calls;
        /// Instance returns null until this has run.
        /// </summary>
        public static PictureUrlManager InstanceCreator(int inMaxListSize = kDefaultPictureUrlCountLimit)
        {
            if (_instance == null)
            {
                _instance = new PictureUrlManager(inMaxListSize);
            }

            return _instance;
        }

        private PictureUrlManager(int inMaxListSize)
        {
            // Out-of-range sizes fall back to the default: 0 or 150 becomes 50, while any value
            // from 1 to 100 is kept as given.
            if ((inMaxListSize < 1) || (inMaxListSize > 100))
            {
                inMaxListSize = kDefaultPictureUrlCountLimit;
            }

            _listLimit = inMaxListSize;
            _listLock = new object();

            if (_pictureUrlList == null)
            {
                _pictureUrlList = new LinkedList<Tuple<string, string>>();
            }
        }

        /// <summary>
        /// The item list itself goes along as SenderObject, so the completion handler can update
        /// the same objects the caller holds.
        /// </summary>
        protected void GetPictureUrlsForList(List<MyEbayItem> inList)
        {
            if ((inList == null) || (inList.Count == 0))
            {
                return;
            }

            List<string> inStringList = new List<string>();

            foreach (MyEbayItem inItem in inList)
            {
                inStringList.Add(inItem.Id);
            }

            GetMultipleItemsRequest request = new GetMultipleItemsRequest(inStringList);

            request.SenderObject = inList;

            EbayConnector.SendRequestOnThread(request, new EbayConnector.RequestCompleted(EbayConnector_GetMultipleItemsRequest_Completed), this);
        }

        protected void EbayConnector_GetMultipleItemsRequest_Completed(ApiResponse response)
        {
            if ((response == null))
            {
                return;
            }

            try
            {
                if (response.Success())
                {
                    GetMultipleItemsResponse multipleItemsResponse = response as GetMultipleItemsResponse;

                    // The requested items are recovered from the request, so URLs land on the
                    // caller's objects rather than on data from the response.
                    List<MyEbayItem> inItemList = multipleItemsResponse.Request.SenderObject as List<MyEbayItem>;

                    foreach (var inTuple in multipleItemsResponse.ListOfPictureUrls)
                    {
                        // Each returned pair is cached before matching; the match checks every
                        // requested item, so several item objects with the same ID all receive the
                        // URL.
                        AddToPictureUrlList(inTuple);

                        foreach (var inItem in inItemList)
                        {
                            if (inTuple.Item1 == inItem.Id)
                            {
                                inItem.ThumbPictureUrlHighRes = inTuple.Item2;
                            }
                        }
                    }

                    // Raised only after all items are updated, so listeners that read
                    // ThumbPictureUrlHighRes see the new values.
                    FireHighResUrlAvailable(multipleItemsResponse.ListOfPictureUrls);
                }
            }
            catch { }
        }

        /// <summary>
        /// Linear scan under _listLock, so it cannot meet another thread's add; returns the first,
        /// that is newest, URL for the key, or null.
        /// </summary>
        protected string FindInList(string inKey)
        {
            lock (_listLock)
            {
                if ((_pictureUrlList == null) || (_pictureUrlList.Count == 0))
                {
                    return null;
                }

                foreach (var inTuple in _pictureUrlList)
                {
                    if (inTuple.Item1 == inKey)
                    {
                        return inTuple.Item2;
                    }
                }
            }
            return null;
        }

        protected void AddToPictureUrlList(Tuple<string, string> inTuple)
        {
            if ((inTuple == null) || string.IsNullOrEmpty(inTuple.Item1) || string.IsNullOrEmpty(inTuple.Item2))
            {
                return;
            }

            lock (_listLock)
            {
                if (_pictureUrlList == null)
                {
                    _pictureUrlList = new LinkedList<Tuple<string, string>>();
                }

                // A key added again gets a new head node and the older node stays; both count
                // against the limit and the newer one wins lookups. With a limit of 50, the 51st
                // add drops the oldest pair.
                _pictureUrlList.AddFirst(inTuple);
                while (_pictureUrlList.Count > _listLimit)
                {
                    _pictureUrlList.RemoveLast();
                }
            }
        }

        public void GetItemPictureUrls(List<MyEbayItem> inList)
        {
            if ((inList == null) || (inList.Count == 0))
            {
                return;
            }

            List<MyEbayItem> inThumbReqList = null;

            // Only the first kDefaultNumberToFetchPerList items are considered: for 8 items,
            // indexes 0 to 4 are checked and 5 to 7 are left untouched; if 2 of the 5 are cached,
            // the other 3 go into one request.
            for (int i = 0; ((i < kDefaultNumberToFetchPerList) && (i < inList.Count)); i++)
            {
                MyEbayItem inItem = inList[i];

                string thumbUrl = FindInList(inItem.Id);

                // AddToPictureUrlList rejects empty URLs, so an empty result here can only mean
                // the ID is not cached.
                if (string.IsNullOrEmpty(thumbUrl))
                {
                    if (inThumbReqList == null)
                    {
                        inThumbReqList = new List<MyEbayItem>();
                    }
                    inThumbReqList.Add(inItem);
                }
                else
                {
                    inItem.ThumbPictureUrlHighRes = thumbUrl;
                }
            }

            // The request list is created only on the first miss, so a batch that is fully cached
            // sends no request at all.
            if ((inThumbReqList != null) && (inThumbReqList.Count > 0))
            {
                GetPictureUrlsForList(inThumbReqList);
            }
        }

        /// <summary>
        /// Clearing the cache leaves URLs already written onto items in place; later lookups for
        /// those IDs go back to the network.
        /// </summary>
        public void ClearPictureUrlList()
        {
            lock (_listLock)
            {
                if ((_pictureUrlList != null) && (_pictureUrlList.Count > 0))
                {
                    _pictureUrlList.Clear();
                }
            }
        }
    }
    #endregion Picture URL Manager Section
}

#region Picture URL Event Section
public class PictureUrlEventArgs : EventArgs
{
    public PictureUrlEventArgs(List<string> inItemIdList)
    {
        ItemIdList = inItemIdList;
    }

    public List<string> ItemIdList { get; protected set; }
}
#endregion Picture URL Event Section
