using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.Resources;
using System;
using Windows.UI.Xaml.Data;

namespace eBay.Common.eBay.Utilities
{
    public sealed class TimeSpanToTimeLeftStringConverter : IValueConverter
    {
        /// <summary>
        /// A non-TimeSpan value is treated as no time left. The parameter turns on countdown mode
        /// only when it is a boxed bool, so a string "True" leaves it off.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            TimeSpan? ts = null;
            if (value is TimeSpan)
            {
                ts = (TimeSpan)value;
            }

            bool countDown = false;
            if (parameter is Boolean)
            {
                countDown = (Boolean)parameter;
            }

            return (DoConvert(ts, countDown));
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw (new NotImplementedException());
        }

        /// <summary>
        /// The bucket is chosen by total length, but the parts shown are the TimeSpan components.
        /// Example: 1 day 3 h 20 min gives days and hours, and the minutes are dropped.
        /// </summary>
        public static string DoConvert(TimeSpan? ts, bool countDown)
        {
            string str = CommonStrings.TimeLeftEnded;

            if (ts != null)
            {
                TimeSpan ts2 = ts.Value;
                // Zero and negative spans count as ended.
                if (ts2.TotalSeconds <= 0)
                {
                    str = CommonStrings.TimeLeftEnded;
                }
                else if (ts2.TotalMinutes < 1)
                {
                    // Countdown mode shows exact seconds; otherwise a fixed "less than a minute"
                    // text is shown.
                    if (countDown)
                    {
                        str = String.Format(CommonStrings.TimeLeftSeconds, ts2.Seconds);
                    }
                    else
                    {
                        str = CommonStrings.TimeLeftLessThanMinute;
                    }
                }
                else if (ts2.TotalHours < 1)
                {
                    if (countDown)
                    {
                        str = String.Format(CommonStrings.TimeLeftMinutesSeconds, ts2.Minutes, ts2.Seconds);
                    }
                    else
                    {
                        str = String.Format(CommonStrings.TimeLeftMinutes, ts2.Minutes);
                    }
                }
                else if (ts2.TotalDays < 1)
                {
                    // Exactly 2 h 0 min shows hours only. Seconds are never shown once an hour or
                    // more is left.
                    if (ts2.Minutes > 0)
                    {
                        str = String.Format(CommonStrings.TimeLeftHoursMinutes, ts2.Hours, ts2.Minutes);
                    }
                    else
                    {
                        str = String.Format(CommonStrings.TimeLeftHoursOnly, ts2.Hours);
                    }
                }
                else  // one day or more
                {
                    // Days are not capped, so 40 days shows as 40 days.
                    if (ts2.Hours > 0)
                    {
                        str = String.Format(CommonStrings.TimeLeftDaysHours, ts2.Days, ts2.Hours);
                    }
                    else
                    {
                        str = String.Format(CommonStrings.TimeLeftDaysOnly, ts2.Days);
                    }
                }
            }
            else
            {
                str = CommonStrings.TimeLeftEnded;
            }

            return (str);
        }
    }
}
