using eBay.Common.eBay.API;
using eBay.Common.eBay.API.Models;
using System;
using System.Globalization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Windows.Storage.Streams;
using Windows.Globalization.DateTimeFormatting;

namespace eBay.Common.eBay.Utilities
{
    // Provides string formatting extensions for DateTime.
    public static class DateTimeExt
    {
        /// <summary>
        /// The trailing Z is a literal, so the value is not converted to UTC first; the caller has
        /// to pass a UTC time for the text to be correct.
        /// </summary>
        public static String ToISO8601(this DateTime dateTime)
        {
            return dateTime.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Formats with the Windows Runtime "shortdate" template, so the layout follows the user's
        /// region and not the site.
        /// </summary>
        public static String EbayToShortestLocalDate(this DateTime dateTime)
        {
            // Convert the date to the current localized time
            DateTime localTime = dateTime.ToLocalTime();

            DateTimeFormatter formatter = new DateTimeFormatter("shortdate");
            return formatter.Format(localTime);
        }

        /// <summary>
        /// The US site gets for example "Jan. 5, 2024"; every other site gets "5 Jan 2024". Month
        /// names still come from the current culture.
        /// </summary>
        public static String EbayToShortLocalDate(this DateTime dateTime)
        {
            // Convert the date to the current localized time
            DateTime localTime = dateTime.ToLocalTime();

            // Just show dates appropriate to each site
            DateTimeFormatInfo dtFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            if (EbaySettings.Instance.CurrentSiteId == EbaySiteId.US)
            {
                return localTime.ToString("MMM. d, yyyy", dtFormat);
            }
            else
            {
                return localTime.ToString("d MMM yyyy", dtFormat);
            }
        }

        /// <summary>
        /// Same US/other split as the short date, with 12-hour time and AM/PM, for example "Jan 05,
        /// 2024 3:07:09 PM".
        /// </summary>
        public static String EbayToLongLocalDateTime(this DateTime dateTime)
        {
            // Convert the date to the current localized time
            DateTime localTime = dateTime.ToLocalTime();

            // Just show dates appropriate to each site
            DateTimeFormatInfo dtFormat = CultureInfo.CurrentCulture.DateTimeFormat;
            if (EbaySettings.Instance.CurrentSiteId == EbaySiteId.US)
            {
                return localTime.ToString("MMM dd, yyyy h:mm:ss tt", dtFormat);
            }
            else
            {
                return localTime.ToString("dd MMM yyyy h:mm:ss tt", dtFormat);
            }
        }
    }
}
