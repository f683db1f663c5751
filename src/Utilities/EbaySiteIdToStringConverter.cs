/*
 * A one-way XAML value converter that turns a site id into a localized site name from
 * CommonStrings. Null or any value of another type converts to null, and ConvertBack throws
 * NotImplementedException.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.Resources;
using System;
using Windows.UI.Xaml.Data;

namespace eBay.Common.eBay.Utilities
{
    // Converts a EbaySiteId value into a string equivalent.
    public sealed class EbaySiteIdToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Null or a value of another type yields null instead of an exception from the cast
            // below.
            if ((value == null) || (!(value is EbaySiteId)))
            {
                return (null);
            }

            return (DoConvert((EbaySiteId)value));
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw (new NotImplementedException());
        }

        /// <summary>
        /// Static, so it can be called without a converter instance; any site id with no case,
        /// including a value outside the enum's named members, falls to the default and gives the
        /// Unavailable text.
        /// </summary>
        public static string DoConvert(EbaySiteId siteId)
        {
            switch (siteId)
            {
                case EbaySiteId.AU:
                    return CommonStrings.SiteNameAustralia;

                case EbaySiteId.CA:
                    return CommonStrings.SiteNameCanadaEnglish;

                case EbaySiteId.CAFR:
                    return CommonStrings.SiteNameCanadaFrench;

                case EbaySiteId.FR:
                    return CommonStrings.SiteNameFrance;

                case EbaySiteId.DE:
                    return CommonStrings.SiteNameGermany;

                case EbaySiteId.IT:
                    return CommonStrings.SiteNameItaly;

                case EbaySiteId.SG:
                    return CommonStrings.SiteNameSingapore;

                case EbaySiteId.ES:
                    return CommonStrings.SiteNameSpain;

                case EbaySiteId.UK:
                    return CommonStrings.SiteNameUnitedKingdom;

                case EbaySiteId.US:
                    return CommonStrings.SiteNameUnitedStates;

                case EbaySiteId.IN:
                    return CommonStrings.SiteNameIndia;

                default:
                    return CommonStrings.Unavailable;
            }
        }
    }
}
