/*
 * A one-way XAML converter that renders a remaining TimeSpan as localized text using the TimeLeft
 * format strings from CommonStrings. A Boolean converter parameter selects count-down mode, which
 * shows seconds when less than an hour is left. Without it, less than a minute reads as the "less
 * than a minute" text. A value that is not a TimeSpan is treated as null and reads as ended.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.Resources;
using System;
using Windows.UI.Xaml.Data;

namespace eBay.Common.eBay.Utilities
{
    public sealed class TimeSpanToTimeLeftStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            TimeSpan? ts = null;
            if (value is TimeSpan)
            {
                ts = (TimeSpan)value;
            }

            bool countDown = false;
            // Any non-Boolean parameter, including the string "True" from XAML, leaves countDown
            // false.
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

        public static string DoConvert(TimeSpan? ts, bool countDown)
        {
            string str = CommonStrings.TimeLeftEnded;

            if (ts != null)
            {
                TimeSpan timeLeft = ts.Value;
                // Thresholds use the Total values while the displayed numbers are components; e.g.
                // 1 day 0 h 30 min takes the last branch and shows DaysOnly with 1, dropping the
                // minutes.
                if (timeLeft.TotalSeconds <= 0)
                {
                    str = CommonStrings.TimeLeftEnded;
                }
                else if (timeLeft.TotalMinutes < 1)
                {
                    if (countDown)
                    {
                        // Uses the whole-second component, so e.g. 0.9 s left shows 0 seconds.
                        str = String.Format(CommonStrings.TimeLeftSeconds, timeLeft.Seconds);
                    }
                    else
                    {
                        str = CommonStrings.TimeLeftLessThanMinute;
                    }
                }
                else if (timeLeft.TotalHours < 1)
                {
                    if (countDown)
                    {
                        str = String.Format(CommonStrings.TimeLeftMinutesSeconds, timeLeft.Minutes, timeLeft.Seconds);
                    }
                    else
                    {
                        str = String.Format(CommonStrings.TimeLeftMinutes, timeLeft.Minutes);
                    }
                }
                else if (timeLeft.TotalDays < 1)
                {
                    // E.g. 2 h 0 min 45 s shows HoursOnly with 2; seconds are never shown once an
                    // hour or more is left.
                    if (timeLeft.Minutes > 0)
                    {
                        str = String.Format(CommonStrings.TimeLeftHoursMinutes, timeLeft.Hours, timeLeft.Minutes);
                    }
                    else
                    {
                        str = String.Format(CommonStrings.TimeLeftHoursOnly, timeLeft.Hours);
                    }
                }
                else  // one day or more
                {
                    if (timeLeft.Hours > 0)
                    {
                        str = String.Format(CommonStrings.TimeLeftDaysHours, timeLeft.Days, timeLeft.Hours);
                    }
                    else
                    {
                        str = String.Format(CommonStrings.TimeLeftDaysOnly, timeLeft.Days);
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
