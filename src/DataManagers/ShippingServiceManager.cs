/*
 * Translates between shipping service codes and shipping names per eBay site, using a two-level
 * table keyed first by site id and then by service code. InstanceCreator builds the single shared
 * object on its first call, reading the bundled binary table through Read and a plist XML region
 * mapping; any read error is caught and ignored. BuildANewSiteShippingFile rebuilds the table by
 * sending one details request per site. Each reply adds that site's entries under a lock, and the
 * last reply saves the table through Write to the app's local folder. Write and Read share one
 * layout: a version number, the site count, then for each site its key, its entry count and its
 * code/name pairs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

using Windows.Storage;


using System.Xml;
using eBay.Common;
using eBay.Common.Shared.Interfaces;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Trading;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Utilities;

namespace eBay.Common.eBay.DataManagers
{
    public class ShippingServiceManager : IBinarySerializable
    {
        /// <summary>
        /// The rebuilt table is saved under this name in the local folder, while
        /// LoadShippingServiceDataAsync reads EbaySettings.kSiteShippingFile from the installed
        /// package.
        /// </summary>
        protected const string kTempShippingFile = @"SiteShipping.bin";

        /// <summary>
        /// The outer key is the site enum's integer value as a decimal string (a site valued 3 is
        /// stored as "3"), and the inner map goes from service code to shipping name. It stays null
        /// until Read or a reply creates it, and while it is null both lookups return their input
        /// unchanged.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> _shippingServiceNameDict;
        /// <summary>
        /// Stays null if the mapping file is missing or cannot be parsed.
        /// </summary>
        public Dictionary<string, object> ShippingRegionMapping { get; protected set; }
        /// <summary>
        /// Counts the replies still outstanding during a rebuild; reaching zero starts the save.
        /// </summary>
        protected int _expectedResponsesLeft;

        private static ShippingServiceManager _instance;

        protected Dictionary<string, Dictionary<string, string>> workingShippingServiceNameDict;
        /// <summary>
        /// Lists the sites queried in the current rebuild; its count seeds _expectedResponsesLeft.
        /// </summary>
        protected List<EbaySiteId> workingSiteList;

        /// <summary>
        /// Returns null until InstanceCreator has assigned the object.
        /// </summary>
        public static ShippingServiceManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Only the first call creates and loads the object, and later calls return the same one.
        /// _instance is assigned before both loads finish, so Instance can return the object while
        /// its tables are still being read.
        /// </summary>
        public static async Task<ShippingServiceManager> InstanceCreator()
        {
            if (_instance == null)
            {
                _instance = new ShippingServiceManager();
                await _instance.LoadShippingServiceDataAsync();
                await _instance.LoadAsyncShippingRegionMapping(EbaySettings.kShippingRegionMappingFile);
            }
            return _instance;
        }

        private ShippingServiceManager()
        {
        }

        /// <summary>
        /// Searches the requested site first, then every site in dictionary order, and skips empty
        /// names. For example, a code stored only under "15" but requested for site 0 is found in
        /// the second loop. If nothing matches, the code itself is returned.
        /// </summary>
        public string ShippingNameFromShippingService(string shippingService, EbaySiteId siteId)
        {
            if (string.IsNullOrEmpty(shippingService) || _shippingServiceNameDict == null)
                return shippingService;

            var siteIdString = string.Format("{0}", (int)siteId);
            if (_shippingServiceNameDict.ContainsKey(siteIdString))
            {
                var shippingNameDict = _shippingServiceNameDict[siteIdString];
                if (shippingNameDict != null && shippingNameDict.ContainsKey(shippingService))
                {
                    var str = shippingNameDict[shippingService];
                    if (!string.IsNullOrEmpty(str))
                        return str;
                }
            }

            // Fallback for codes that are absent under the requested site or map to an empty name
            // there.
            var keys = _shippingServiceNameDict.Keys;
            foreach(var key in keys)
            {
                var shippingNameDict = _shippingServiceNameDict[key];
                if (shippingNameDict.ContainsKey(shippingService))
                {
                    var str = shippingNameDict[shippingService];
                    if (!string.IsNullOrEmpty(str))
                        return str;
                }
            }
            return shippingService;
        }

        /// <summary>
        /// Reverse lookup by a linear scan over names, so when several codes share a name, the
        /// first one met wins. Null or empty input, or a table that is not loaded, returns the
        /// input. A name found nowhere returns null, unlike the forward lookup.
        /// </summary>
        public string ShippingServiceFromShippingName(string shippingName, EbaySiteId siteId)
        {
            if (string.IsNullOrEmpty(shippingName) || _shippingServiceNameDict == null)
                return shippingName;

            var siteIdString = string.Format("{0}", (int)siteId);
            if (_shippingServiceNameDict.ContainsKey(siteIdString))
            {
                var shippingNameDict = _shippingServiceNameDict[siteIdString];
                if (shippingNameDict != null)
                {
                    var keys = shippingNameDict.Keys;
                    foreach (var key in keys)
                    {
                        if (shippingNameDict[key] == shippingName)
                            return key;
                    }
                }
            }

            var siteKeys = _shippingServiceNameDict.Keys;
            foreach(var siteKey in siteKeys)
            {
                var shippingNameDict = _shippingServiceNameDict[siteKey];
                var shippingKeys = shippingNameDict.Keys;
                foreach(var key in shippingKeys)
                {
                    if (shippingNameDict[key] == shippingName)
                        return key;
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts either a service code or a shipping name; a name is first turned back into its
        /// code through the reverse lookup.
        /// </summary>
        public bool IsLocalPickupShippingService(string shippingString, EbaySiteId siteId)
        {
            // Directly passed in, no further work.
            if (shippingString.ToShippingServiceType() == ShippingServiceTypes.LocalPickup)
                return true;

            var lookupShippingService = ShippingServiceFromShippingName(shippingString, siteId);
            return lookupShippingService.ToShippingServiceType() == ShippingServiceTypes.LocalPickup;
        }

        /// <summary>
        /// Parses the root element's "dict" child as a plist into ShippingRegionMapping. Exceptions
        /// are swallowed, so the previous mapping is kept.
        /// </summary>
        protected async Task LoadAsyncShippingRegionMapping(string filename)
        {
            
            try
            {
                // Reads from the installed package rather than the local folder.
                var folder = Windows.ApplicationModel.Package.Current.InstalledLocation;
                StorageFile file = await folder.GetFileAsync(filename);
                if (file != null)
                {
                    using (var stream = await file.OpenStreamForReadAsync())
                    using (var xmlReader = XmlReader.Create(stream))
                    {
                        var elem = XElement.Load(xmlReader);
                        var outerElem = elem.Element("dict");
                        if (outerElem != null)
                        {
                            ShippingRegionMapping = PlistToDict.DictionaryFromPListXml(outerElem);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Serialises this object through Write into the local folder.
        /// </summary>
        public async Task SaveShippingServiceDataAsync()
        {
            await FileUtility.WriteToLocalFolderAsync(this, kTempShippingFile);
        }


        /// <summary>
        /// Any exception, including a missing file, is swallowed. A failure partway through Read
        /// can leave the table holding only the sites read so far.
        /// </summary>
        public async Task LoadShippingServiceDataAsync()
        {
            try
            {
                var folder = Windows.ApplicationModel.Package.Current.InstalledLocation;
                StorageFile file = await folder.GetFileAsync(EbaySettings.kSiteShippingFile);
                if (file != null)
                {
                    using (var stream = await file.OpenStreamForReadAsync())
                    using (var reader = new BinaryReader(stream))
                    {
                        Read(reader);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #region IBinarySerializable
        /// <summary>
        /// Needs a non-null table. BinaryWriter length-prefixes each string, which is the form
        /// BinaryReader.ReadString in Read expects.
        /// </summary>
        public void Write(BinaryWriter writer)
        {
            // version
            writer.Write(1);

            writer.Write(_shippingServiceNameDict.Count);
            var keys = _shippingServiceNameDict.Keys;
            foreach (var key in keys)
            {
                writer.Write(key);
                var dict = _shippingServiceNameDict[key];

                writer.Write(dict.Count);
                var dictkeys = dict.Keys;
                foreach (var dictkey in dictkeys)
                {
                    writer.Write(dictkey);
                    writer.Write(dict[dictkey]);
                }
            }
        }

        /// <summary>
        /// Reads fields in exactly the order Write emits them. Any version other than 1 returns
        /// without touching the table.
        /// </summary>
        public void Read(BinaryReader reader)
        {
            var version = reader.ReadInt32();
            if (version != 1) return;

            var shippingDictCount = reader.ReadInt32();
            if (_shippingServiceNameDict == null)
                _shippingServiceNameDict = new Dictionary<string, Dictionary<string, string>>();
            // The existing table is cleared and refilled rather than replaced. A duplicate site
            // key in the stream makes Dictionary.Add throw.
            _shippingServiceNameDict.Clear();
            for (var i = 0; i < shippingDictCount; i++)
            {
                var key = reader.ReadString();
                var dictCount = reader.ReadInt32();
                var innerDict = new Dictionary<string, string>();
                for (var j = 0; j < dictCount; j++)
                {
                    var innerKey = reader.ReadString();
                    var innerString = reader.ReadString();
                    innerDict.Add(innerKey, innerString);
                }
                _shippingServiceNameDict.Add(key, innerDict);
            }
        }
        #endregion IBinarySerializable


        /// <summary>
        /// Sends 22 ShippingServiceDetails requests, one per listed site, without waiting for them.
        /// </summary>
        public void BuildANewSiteShippingFile()
        {
            workingSiteList = new List<EbaySiteId>();

            workingSiteList.Add(EbaySiteId.US);
            workingSiteList.Add(EbaySiteId.CA);
            workingSiteList.Add(EbaySiteId.UK);
            workingSiteList.Add(EbaySiteId.AU);
            workingSiteList.Add(EbaySiteId.AT);
            workingSiteList.Add(EbaySiteId.BEFR);
            workingSiteList.Add(EbaySiteId.FR);
            workingSiteList.Add(EbaySiteId.DE);
            workingSiteList.Add(EbaySiteId.IT);
            workingSiteList.Add(EbaySiteId.BENL);
            workingSiteList.Add(EbaySiteId.NL);
            workingSiteList.Add(EbaySiteId.ES);
            workingSiteList.Add(EbaySiteId.CH);
            workingSiteList.Add(EbaySiteId.HK);
            workingSiteList.Add(EbaySiteId.IN);
            workingSiteList.Add(EbaySiteId.IE);
            workingSiteList.Add(EbaySiteId.MY);
            workingSiteList.Add(EbaySiteId.CAFR);
            workingSiteList.Add(EbaySiteId.PH);
            workingSiteList.Add(EbaySiteId.PL);
            workingSiteList.Add(EbaySiteId.SG);
            workingSiteList.Add(EbaySiteId.SE);

            // The count is set before any request goes out, so an early reply cannot bring it to
            // zero too soon.
            _expectedResponsesLeft = workingSiteList.Count;
            // Clearing first lets the replies add each site key once; Add in the reply handler
            // throws if a key is already present.
            if (_shippingServiceNameDict != null)
                _shippingServiceNameDict.Clear();

            foreach (var siteId in workingSiteList)
            {
                var request = new GetEbayDetailsRequest("ShippingServiceDetails", siteId);
                // Replies come back through EbayConnector_GetEbayDetailsRequest_Completed.
                EbayConnector.SendRequestOnThread(request, EbayConnector_GetEbayDetailsRequest_Completed, this);
            }

        }

        /// <summary>
        /// Stores one site's details reply and counts it toward completion.
        /// </summary>
        protected void EbayConnector_GetEbayDetailsRequest_Completed(ApiResponse apiResponse)
        {
            if (apiResponse == null)
                return;

            // Replies arrive on several threads at once, so the table and the count are changed
            // under a lock.
            lock (this)
            {
                if (_shippingServiceNameDict == null)
                    _shippingServiceNameDict = new Dictionary<string, Dictionary<string, string>>();

                // The site key comes from the request's OverrideSiteId, not from the response.
                var ebayDetailsRequest = apiResponse.Request as GetEbayDetailsRequest;
                var ebayDetailsResponse = apiResponse as GetEbayDetailsResponse;
                var siteIdString = string.Format("{0}", (int)ebayDetailsRequest.OverrideSiteId);
                // A reply without a dictionary still counts toward completion but adds no site.
                if (ebayDetailsResponse.ShippingServiceDictionary != null)
                    _shippingServiceNameDict.Add(siteIdString, ebayDetailsResponse.ShippingServiceDictionary);

                _expectedResponsesLeft--;
                if (_expectedResponsesLeft <= 0)
                {
                    // The save runs on the thread pool and is not awaited, so it runs outside the
                    // lock and after the handler returns.
                    Task.Run(() => { return SaveShippingServiceDataAsync(); });
                }
            }
        }


    }
}
