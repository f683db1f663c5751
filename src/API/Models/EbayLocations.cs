namespace eBay.Common.eBay.API.Models
{
    // This is a collection of various places a location is found.  It also generically formats and returns
    // a location from the collection.
    public class EbayLocations
    {
        // Location from the Trading API account
        public EbayLocation LocationFromTrading { get; set; }

        // Location from the address book
        public EbayLocation LocationFromAddressBook { get; set; }

        // Location from free text
        public EbayLocation LocationFromFreeText { get; set; }

        // Location from GPS
        public EbayLocation LocationFromGps { get; set; }

        // Returns the country if it exists.
        public string Country { get { return GetCountry(false, false); } }
        /// <summary>
        /// Service-only means the address book and Trading sources. Free text and GPS are skipped.
        /// </summary>
        public string CountryFromService { get { return GetCountry(false, true); } }

        // Returns the country if it exists and has been tested for search.
        public string CountryTestedForSearch { get { return GetCountry(true, false); } }

        // Convenience for CountryTestedForSearch
        public bool IsCountryTestedForSearch { get { return string.IsNullOrEmpty(GetCountry(true, false)) == false; } }
        // Returns the postal code if it exists
        public string PostalCode { get { return GetPostalCode(false, false); } }
        /// <summary>
        /// Service-only means the address book and Trading sources. Free text and GPS are skipped.
        /// </summary>
        public string PostalCodeFromService { get { return GetPostalCode(false, true); } }

        // Returns the postal code if it exists and has been tested for search.
        public string PostalCodeTestedForSearch { get { return GetPostalCode(true, false); } }

        // Convenience for PostalCodeTestedForSearch
        public bool IsPostalCodeTestedForSearch { get { return string.IsNullOrEmpty(GetPostalCode(true, false)) == false; } }
        // Returns the location if it exists and has been tested for search.
        public EbayLocation LocationTestedForSearch { get { return GetLocation(true, false); } }

        // Returns the location.  It relies on another method to determine the country and postal code 
        // since they might not come from the same place.
        public EbayLocation Location { get { return GetLocation(false, false); } }

        // The first order is Address Book, Trading, Free Text, and then finally GPS.
        protected string GetCountry(bool checkTested, bool checkServiceOnly)
        {
            // Address found in the API's Address Book
            if (LocationFromAddressBook != null
                && string.IsNullOrEmpty(LocationFromAddressBook.Country) == false)
            {
                // An untested source is skipped, not treated as a stop, so a lower-priority tested
                // source can still win.
                if (!checkTested || LocationFromAddressBook.TestedForSearch)
                {
                    return LocationFromAddressBook.Country;
                }
            }

            // Address pulled from the API
            if (LocationFromTrading != null
                && string.IsNullOrEmpty(LocationFromTrading.Country) == false)
            {
                if (!checkTested || LocationFromTrading.TestedForSearch)
                {
                    return LocationFromTrading.Country;
                }
            }

            // Address typed in by the user with no other location found
            if (!checkServiceOnly
                && LocationFromFreeText != null
                && string.IsNullOrEmpty(LocationFromFreeText.Country) == false)
            {
                if (!checkTested || LocationFromFreeText.TestedForSearch)
                {
                    return LocationFromFreeText.Country;
                }
            }

            // Address pulled from last known GPS search
            if (!checkServiceOnly
                && LocationFromGps != null
                && string.IsNullOrEmpty(LocationFromGps.Country) == false)
            {
                if (!checkTested || LocationFromGps.TestedForSearch)
                {
                    return LocationFromGps.Country;
                }
            }

            // Nothing found
            return null;
        }

        // The first order is Address Book, Trading, Free Text, and then finally GPS.
        protected string GetPostalCode(bool checkTested, bool checkServiceOnly)
        {
            // Address found in the API's Address Book
            if (LocationFromAddressBook != null
                && string.IsNullOrEmpty(LocationFromAddressBook.PostalCode) == false)
            {
                // Country and postal code are chosen independently, so the two can come from
                // different sources. For example, an address book entry with a country but no
                // postal code falls through to Trading's postal code.
                if (!checkTested || LocationFromAddressBook.TestedForSearch)
                {
                    return LocationFromAddressBook.PostalCode;
                }
            }

            // Address pulled from the API
            if (LocationFromTrading != null
                && string.IsNullOrEmpty(LocationFromTrading.PostalCode) == false)
            {
                if (!checkTested || LocationFromTrading.TestedForSearch)
                {
                    return LocationFromTrading.PostalCode;
                }
            }

            // Address typed in by the user with no other location found
            if (!checkServiceOnly
                && LocationFromFreeText != null
                && string.IsNullOrEmpty(LocationFromFreeText.PostalCode) == false)
            {
                if (!checkTested || LocationFromFreeText.TestedForSearch)
                {
                    return LocationFromFreeText.PostalCode;
                }
            }

            // Address pulled from last known GPS search
            if (!checkServiceOnly
                && LocationFromGps != null
                && string.IsNullOrEmpty(LocationFromGps.PostalCode) == false)
            {
                if (!checkTested || LocationFromGps.TestedForSearch)
                {
                    return LocationFromGps.PostalCode;
                }
            }

            // Nothing found
            return null;
        }

        // The first order is Address Book, Trading, Free Text, and then finally GPS.
        protected EbayLocation GetLocation(bool checkTested, bool checkServiceOnly)
        {
            // Address found in the API's Address Book
            if (LocationFromAddressBook != null
                && string.IsNullOrEmpty(LocationFromAddressBook.PostalCode) == false)
            {
                // A source is chosen here by its postal code only, so the returned location may
                // have an empty Country.
                if (!checkTested || LocationFromAddressBook.TestedForSearch)
                {
                    return LocationFromAddressBook;
                }
            }

            // Address pulled from the API
            if (LocationFromTrading != null
                && string.IsNullOrEmpty(LocationFromTrading.PostalCode) == false)
            {
                if (!checkTested || LocationFromTrading.TestedForSearch)
                {
                    return LocationFromTrading;
                }
            }

            // Address typed in by the user with no other location found
            if (!checkServiceOnly
                && LocationFromFreeText != null
                && string.IsNullOrEmpty(LocationFromFreeText.PostalCode) == false)
            {
                if (!checkTested || LocationFromFreeText.TestedForSearch)
                {
                    return LocationFromFreeText;
                }
            }

            // Address pulled from last known GPS search
            if (!checkServiceOnly
                && LocationFromGps != null
                && string.IsNullOrEmpty(LocationFromGps.PostalCode) == false)
            {
                if (!checkTested || LocationFromGps.TestedForSearch)
                {
                    return LocationFromGps;
                }
            }

            // Nothing found
            return null;
        }

        /* start: LocationFromTrading methods */

        // Convenience to see if LocationFromTrading has good values.
        public bool HasLocationFromTrading(bool checkTestedForSearch = false) { return LocationFromTrading != null && LocationFromTrading.HasLocation(checkTestedForSearch); }

        // Convenience for updating LocationFromTrading while retaining some error checking.
        public void UpdateLocationFromTrading(string country, string postalcode, bool testedForSearch)
        {
            LocationFromTrading = EbayLocation.Update(LocationFromTrading, country, postalcode, testedForSearch);
        }

        // Convenience for updating the test settings.
        public void UpdateTestedFromTrading(bool testedForSearch)
        {
            // Does nothing when there is no Trading location. A flag cannot be set ahead of the
            // data.
            if (LocationFromTrading != null) LocationFromTrading.TestedForSearch = testedForSearch;
        }

        /* end: LocationFromTrading methods */

        /* start: LocationFromAddressBook methods */

        // Convenience to see if LocationFromAddressBook has good values.
        public bool HasLocationFromAddressBook(bool checkTestedForSearch = false) { return LocationFromAddressBook != null && LocationFromAddressBook.HasLocation(checkTestedForSearch); }

        // Convenience for updating LocationFromAddressBook while retaining some error checking.
        public void UpdateLocationFromAddressBook(string country, string postalcode, bool testedForSearch)
        {
            LocationFromAddressBook = EbayLocation.Update(LocationFromAddressBook, country, postalcode, testedForSearch);
        }

        // Convenience for updating the test settings.
        public void UpdateTestedFromAddressBook(bool testedForSearch)
        {
            if (LocationFromAddressBook != null) LocationFromAddressBook.TestedForSearch = testedForSearch;
        }

        /* end: LocationFromAddressBook methods */

        /* start: LocationFromGps methods */

        // Convenience to see if LocationFromGps has good values.
        public bool HasLocationFromGps(bool checkTestedForSearch = false) { return LocationFromGps != null && LocationFromGps.HasLocation(checkTestedForSearch); }

        // Convenience for updating LocationFromGps while retaining some error checking.
        public void UpdateLocationFromGps(string country, string postalcode, bool testedForSearch)
        {
            LocationFromGps = EbayLocation.Update(LocationFromGps, country, postalcode, testedForSearch);
        }

        /* end: LocationFromGps methods */

        /* start: LocationFromFreeText methods */

        // Convenience to see if LocationFromFreeText have good values.
        public bool HasLocationFromFreeText(bool checkTestedForSearch = false) { return LocationFromFreeText != null && LocationFromFreeText.HasLocation(checkTestedForSearch); }

        // Convenience for updating LocationFromFreeText while retaining some error checking.
        public void UpdateLocationFromFreeText(string country, string postalcode, bool testedForSearch)
        {
            LocationFromFreeText = EbayLocation.Update(LocationFromFreeText, country, postalcode, testedForSearch);
        }

        /* end: LocationFromFreeText methods */
    }
}
