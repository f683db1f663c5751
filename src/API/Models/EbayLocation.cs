/*
 * Holds one country and postal code pair plus a flag saying whether it was tested for search, and
 * stores it as a versioned binary record. Write emits the version first, then the two strings and
 * the flag, and Read must consume them in that same order. Update builds, changes or clears an
 * instance from loose values.
 */
using System;
using System.IO;
using eBay.Common.Shared.Interfaces;

namespace eBay.Common.eBay.API.Models
{
    public class EbayLocation : IBinarySerializable
    {
        public string Country { get; set; }
        public string PostalCode { get; set; }
        public bool TestedForSearch { get; set; }

        /// <summary>
        /// Both Country and PostalCode must be non-empty; when asked, TestedForSearch must also be
        /// set, so a full location that was never tested returns false.
        /// </summary>
        public bool HasLocation(bool checkTestedForSearch = false)
        {
            if (String.IsNullOrEmpty(Country) == false
                && String.IsNullOrEmpty(PostalCode) == false)
            {
                if (checkTestedForSearch) return TestedForSearch;
                return true;
            }

            return false;
        }

        /* start: IBinarySerializable */

        // 1.0 First version
        private const int _binaryVersion = 1;

        // -----------------------------------------------------------------------------------------------------
        public void Write(BinaryWriter writer)
        {
            writer.Write(_binaryVersion);
            // Null strings are written as empty ones, so after a round trip through Read a null
            // Country comes back as an empty string.
            writer.Write(Country ?? String.Empty);
            writer.Write(PostalCode ?? String.Empty);
            writer.Write(TestedForSearch);
        }

        // -----------------------------------------------------------------------------------------------------
        public void Read(BinaryReader reader)
        {
            int version = reader.ReadInt32();
            // A record with any other version is not read further: the properties stay unchanged
            // and the stream is left just after the version integer.
            if (version != _binaryVersion) return;

            Country = reader.ReadString();
            PostalCode = reader.ReadString();
            TestedForSearch = reader.ReadBoolean();
        }

        /* end: IBinarySerializable */

        public static EbayLocation Update(EbayLocation apiLocation, string country, string postalCode, bool testedForSearch)
        {
            EbayLocation loc = apiLocation;

            // Only when both values are null or empty does the result become null; one missing
            // value still yields a location, and an existing instance is changed in place rather
            // than replaced.
            if (String.IsNullOrEmpty(country)
                && String.IsNullOrEmpty(postalCode))
            {
                loc = null;
            }
            else
            {
                if (loc == null) loc = new EbayLocation();
                loc.Country = country;
                loc.PostalCode = postalCode;
                loc.TestedForSearch = testedForSearch;
            }

            return loc;
        }
    }
}
