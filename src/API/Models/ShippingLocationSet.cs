/*
 * Holds a seller's list of shipping location codes and answers whether a given country is served.
 * The region map from ShippingServiceManager turns a region code into a list of country codes. An
 * entry "+X" pulls in region X's list, and "*" stands for every country. ToString shows each code
 * through a "ShippingRegion" resource name and falls back to the raw code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using eBay.Common.Shared;
using eBay.Common.eBay.DataManagers;
using eBay.Common.eBay.Resources;

namespace eBay.Common.eBay.API.Models
{
    /// <summary>
    /// Wraps a collection of shipping locations (could be regions or countries.) Region and
    /// countries are the same as identified by 2 character ISO-3166 standard codes.
    /// </summary>
    public class ShippingLocationSet
    {
        #region Properties

        /// <summary>
        /// Null after the default constructor or a null array. Otherwise it is a fresh copy of the
        /// array, so later edits to the caller's array are not seen.
        /// </summary>
        protected List<string> shippingLocations;

        #endregion

        #region Constructors

        public ShippingLocationSet() { }
        public ShippingLocationSet( string[] locations )
        {
            if (locations != null)
                this.shippingLocations = new List<string>(locations);
        }

        #endregion
        #region WillNotShip
        public bool WillNotShip
        {
            get
            {
                // The sentinel codes "WillNotShip" or "None" anywhere in the list override any
                // real codes beside them.
                if (shippingLocations == null || shippingLocations.Count == 0 ||
                    shippingLocations.Contains("WillNotShip") || shippingLocations.Contains("None"))
                {
                    return true;
                }

                return false;
            }
        }
        #endregion
        #region ContainsCountry
        public bool ContainsCountry(string isoCountry)
        {
            if (shippingLocations == null || string.IsNullOrEmpty(isoCountry))
                return false;

            // Direct codes are checked before any region expansion. This check, like the later
            // ones, is case-sensitive.
            if (shippingLocations.Contains(isoCountry))
                return true;

            // Check regions next, our 2 char processesd strings are generated from 2 char
            // ISO country codes which can have overlapping region codes.

            Dictionary<string, object> regionMap = ShippingServiceManager.Instance.ShippingRegionMapping;

            if (regionMap != null)
            {
                List<string> countryCodes = new List<string>();

                foreach (string locCode in shippingLocations)
                {
                    // See if region code is in our mapping or not.

                    if (regionMap.ContainsKey(locCode))
                    {
                        // The cast throws if a mapped value is not a List<string>.
                        List<string> currentAddCodes = (List<string>) regionMap[locCode];

                        // The list is reset for each matched region, so codes from one region
                        // never count toward the next.
                        countryCodes.Clear();

                        foreach (string countryCode in currentAddCodes)
                        {
                            // Expansion goes one level deep: with A -> ["+B", "X"] and B -> ["Y"],
                            // A expands to ["Y", "X"]. A "+" entry inside B would stay a literal
                            // string. An unknown "+" region adds nothing.
                            if (countryCode.StartsWith("+"))
                            {
                                // This region includes records from region name without + sign

                                string includeRegion = countryCode.Remove(0,1);

                                if (regionMap.ContainsKey(includeRegion))
                                {
                                    List<string> items = (List<string>)regionMap[includeRegion];

                                    countryCodes.AddRange(items);
                                }
                            }
                            else
                            {
                                countryCodes.Add(countryCode);
                            }
                        }

                        // Shouldn't be multiple countries when grouped by region, but just in case.

                        foreach (string code in countryCodes)
                        {
                            // A "*" in any matched region makes every country match.
                            if (code == "*") // the all code
                                return true;

                            if (code == isoCountry) // a code match
                                return true;
                        }
                    }
                }

            }

            return false;
        }
        #endregion
        #region ToString
        public override string ToString()
        {
            // WillNotShip is also true for a null list, so the loop below never runs over null.
            if (WillNotShip)
                return CommonStrings.ShippingRegionWillNotShip;

            StringBuilder sb = new StringBuilder();

            foreach (string region in this.shippingLocations)
            {
                if (sb.Length > 0)
                    sb.Append(", ");

                string regionCode;
                string display;

                // Any exception from the resource lookup is treated like a missing string, and the
                // raw code is shown instead.
                try
                {
                    regionCode = string.Format("ShippingRegion{0}", region);

                    display = CommonStrings.ResourceManager.GetString(regionCode);
                }
                catch (Exception)
                {
                    display = null;
                }

                if (string.IsNullOrEmpty(display))
                    sb.Append(region);
                else
                    sb.Append(display);
            }

            if (sb.Length > 0)
                return sb.ToString();

            return string.Empty;
        }
    #endregion
    #region Shortcut constructors

        public static ShippingLocationSet InitWithLocationArray( string[] locations )
        {
            return new ShippingLocationSet(locations);
        }
        #endregion
    }
}
