/*
 * Turns two text formats from API responses into .NET values: ISO 8601 UTC timestamps of the form
 * YYYY-MM-DDTHH:MM:SS[.mmm]Z become a nullable DateTime, and ISO 8601 durations such as
 * P3DT17H12M48S become a TimeSpan. ParseTimeLeft passes each captured duration part, still
 * carrying its unit letter, to ReplaceAndReturnIntFromString, which strips the letter and converts
 * the digits. Both parsers swallow failures and return a neutral value (null or TimeSpan.Zero)
 * instead of throwing, so callers cannot tell a malformed string from an absent one.
 */
using System;
using System.Text.RegularExpressions;
using eBay.Common.Shared.Logging;

namespace eBay.Common.eBay.API.Support
{
    /// <summary>
    /// Utilities for parsing common input types.
    /// </summary>
    internal class ParseUtils
    {
        // We typically encounter date or time strings as input to the API these should be in ISO8601 format
        // YYYY-MM-DDTHH:MM:SS.mmmZ represents GMT time
        internal static DateTime? ParseDateTime(string inputDateTime)
        {
            // Stays null for null, empty or non-matching input, and for matches whose numbers form
            // no valid date.
            DateTime? value = null;
            if (!string.IsNullOrEmpty(inputDateTime))
            {
                try
                {
                    // Regex.Match is not anchored, so the timestamp may sit anywhere inside the
                    // string; the millisecond group must match three digits but is never read
                    // below, so the result has whole-second precision.
                    Match check = Regex.Match(inputDateTime, @"(?<Year>\d{4})-(?<Month>\d{2})-(?<Day>\d{2})T(?<Hour>\d{2}):(?<Minute>\d{2}):(?<Second>\d{2})\.(?<MiliSecond>\d{3})Z");
                    if (!check.Success || check.Groups.Count <= 0)
                    {
                        // try for DateTime without milliseconds
                        check = Regex.Match(inputDateTime, @"(?<Year>\d{4})-(?<Month>\d{2})-(?<Day>\d{2})T(?<Hour>\d{2}):(?<Minute>\d{2}):(?<Second>\d{2})Z");
                    }
                    if (check.Success && check.Groups.Count > 0)
                    {
                        int year = int.Parse(check.Groups["Year"].Value);
                        int month = int.Parse(check.Groups["Month"].Value);
                        int day = int.Parse(check.Groups["Day"].Value);
                        int hour = int.Parse(check.Groups["Hour"].Value);
                        int minute = int.Parse(check.Groups["Minute"].Value);
                        int second = int.Parse(check.Groups["Second"].Value);

                        // A month of 13 or a 31st of April makes this constructor throw, and the
                        // empty catch turns that into a null result. The DateTime's Kind is
                        // Unspecified even though the input ended in Z.
                        value = new DateTime(year, month, day, hour, minute, second);
                    }
                }
                catch
                {
                    // Recover gracefully from input strings that cannot be parsed.
                }
            }

            return value;
        }

        /// <summary>
        /// Returns TimeSpan.Zero for null, empty or "PT0S" input, for strings with no T after the
        /// P, and for any input whose parsing throws; only that last case is logged.
        /// </summary>
        internal static TimeSpan ParseTimeLeft(string inputTimeLeft)
        {
            TimeSpan value = TimeSpan.Zero;
            if (!string.IsNullOrEmpty(inputTimeLeft))
            {
                // a frequent input is "PT0S" (no time remaining)
                if (inputTimeLeft.Equals("PT0S"))
                {
                    return value;
                }
                // examples of input we want to parse  "P3DT17H12M48S" "PT1H12M48S", "PT2M29S", "PT28S"
                //                                      "P0DT22H1M58S"  "P1DT4H1M58S"
                try
                {
                    // default values for durations not specified
                    int daysLeft = 0;
                    int hoursLeft = 0;
                    int minutesLeft = 0;
                    int secondsLeft = 0;
                    // The four unnamed groups are numbered 1 to 4 (days, hours, minutes, seconds),
                    // and GetGroupNames yields "0" to "4", which the switch below keys on. Hours,
                    // minutes and seconds allow at most two digits, days up to four.
                    Regex re = new Regex("P([0-9]{0,4}D)?T([0-9]?[0-9]H)?([0-9]?[0-9]M)?([0-9]?[0-9]S)?");
                    string[] names = re.GetGroupNames();
                    // Every group is optional, so any P...T prefix matches; if the string holds
                    // several matches, a later match's non-empty part overwrites the value taken
                    // from an earlier one.
                    MatchCollection matches = re.Matches(inputTimeLeft);
                    foreach (Match match in matches)
                    {
                        if (match.Success)
                        {
                            foreach (var name in names)
                            {
                                switch (name)
                                {
                                    case "1":
                                        // Empty groups are skipped so absent parts keep their zero
                                        // default; for "PT2M29S" groups 1 and 2 are empty, giving
                                        // 0 days, 0 hours, 2 minutes and 29 seconds.
                                        if (!string.IsNullOrEmpty(match.Groups[name].Value))
                                            daysLeft = ReplaceAndReturnIntFromString(match.Groups[name].Value, "D");
                                        break;
                                    case "2":
                                        if (!string.IsNullOrEmpty(match.Groups[name].Value))
                                            hoursLeft = ReplaceAndReturnIntFromString(match.Groups[name].Value, "H");
                                        break;
                                    case "3":
                                        if (!string.IsNullOrEmpty(match.Groups[name].Value))
                                            minutesLeft = ReplaceAndReturnIntFromString(match.Groups[name].Value, "M");
                                        break;
                                    case "4":
                                        if (!string.IsNullOrEmpty(match.Groups[name].Value))
                                            secondsLeft = ReplaceAndReturnIntFromString(match.Groups[name].Value, "S");
                                        break;
                                }
                            }
                        }
                    }
                    // For "P3DT17H12M48S" the groups "3D", "17H", "12M" and "48S" give a span of 3
                    // days 17:12:48.
                    value = new TimeSpan(daysLeft, hoursLeft, minutesLeft, secondsLeft);
                }
                catch (Exception ex)
                {
                    LoggingManager.Instance.Log(ex, null);
                }
            }

            return value;
        }

        /// <summary>
        /// Removes every occurrence of the unit letter and converts what remains, returning 0 when
        /// nothing remains; leftover non-digit text makes Convert.ToInt32 throw, which
        /// ParseTimeLeft catches and logs.
        /// </summary>
        internal static int ReplaceAndReturnIntFromString(string input, string replaceChar)
        {
            var digits = input.Replace(replaceChar, string.Empty);
            if (!string.IsNullOrEmpty(digits))
            {
                return Convert.ToInt32(digits);
            }
            return 0;
        }
    }
}
