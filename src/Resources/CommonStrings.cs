/*
 * Exposes localized strings as static properties, each of which looks up a fixed key in one ResW
 * resource file through a single shared ResourceLoader. The loader is created on the first
 * property read and reused after that, and ResourceManager is a second name for that same loader,
 * which every string property goes through. No string is cached, so each property read does a
 * fresh GetString lookup. Whatever GetString gives for a key that is not in the file is passed
 * back unchanged. The site-name and time-left converters read these properties directly.
 */
namespace eBay.Common.eBay.Resources
{
    public class CommonStrings
    {
        /// <summary>
        /// Get the current resource loader.
        /// </summary>
        static Windows.ApplicationModel.Resources.ResourceLoader resourceLoader;
        /// <summary>
        /// Built on first access and then reused, so the resource map is opened once however many
        /// string properties are read.
        /// </summary>
        public static Windows.ApplicationModel.Resources.ResourceLoader ResourceLoader
        {
            get
            {
                if (resourceLoader == null)
                {
                    // Make sure this always points to the ResW file under /Strings and NOT /Strings/en-US.
                    resourceLoader = new Windows.ApplicationModel.Resources.ResourceLoader("eBay.Common/Resources");
                }
                return resourceLoader;
            }
        }

        /// <summary>
        /// Gets the current resource manager (Now for 32-bit UI aggregation code compatibility only).
        /// </summary>
        public static Windows.ApplicationModel.Resources.ResourceLoader ResourceManager
        {
            get
            {
                // Returns the very same loader as ResourceLoader, so reading either property is
                // what triggers the one-time creation.
                return CommonStrings.ResourceLoader;
            }
        }

        /// <summary>
        /// Every property passes its own name as a literal key, so renaming a property does not
        /// change the key, while renaming an entry in the ResW file must be matched in the literal
        /// here; any formatting of the returned text is left to the caller.
        /// </summary>
        public static string HandlingTime1
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("HandlingTime1");
            }
        }

        public static string HandlingTime2
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("HandlingTime2");
            }
        }

        /// <summary>
        /// The NotBuyable group returns a generic text plus one text per listing type (AdType,
        /// Classified, Half); this class only returns the text and makes no choice between them.
        /// </summary>
        public static string NotBuyableGeneric
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotBuyableGeneric");
            }
        }

        public static string NotBuyableListingTypeAdType
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotBuyableListingTypeAdType");
            }
        }

        public static string NotBuyableListingTypeClassified
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotBuyableListingTypeClassified");
            }
        }

        public static string NotBuyableListingTypeHalf
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotBuyableListingTypeHalf");
            }
        }

        /// <summary>
        /// The NotPayable group, together with the two NotPayable entries at the end of the class,
        /// supplies texts for why a payment cannot be made; selecting one is up to the code that
        /// reads them.
        /// </summary>
        public static string NotPayableGeneric
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotPayableGeneric");
            }
        }

        public static string NotPayable3PXO
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotPayable3PXO");
            }
        }

        public static string NotPayableDoesNotAcceptPayPal
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotPayableDoesNotAcceptPayPal");
            }
        }

        public static string NotPayableExpiredMotorsDeposit
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotPayableExpiredMotorsDeposit");
            }
        }

        public static string NotPayableFreightShipping
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotPayableFreightShipping");
            }
        }

        public static string NotPayableIndia
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotPayableIndia");
            }
        }

        public static string NotPayablePartOfOrder
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotPayablePartOfOrder");
            }
        }

        public static string NotPayableRefund
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotPayableRefund");
            }
        }

        /// <summary>
        /// The ShippingRegion group returns region labels, ending with the WillNotShip and
        /// Worldwide entries; nothing in this class maps any value onto them.
        /// </summary>
        public static string ShippingRegionAmericas
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionAmericas");
            }
        }

        public static string ShippingRegionAsia
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionAsia");
            }
        }

        public static string ShippingRegionCaribbean
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionCaribbean");
            }
        }

        public static string ShippingRegionEurope
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionEurope");
            }
        }

        public static string ShippingRegionEuropeanUnion
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionEuropeanUnion");
            }
        }

        public static string ShippingRegionLatinAmerica
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionLatinAmerica");
            }
        }

        public static string ShippingRegionMiddleEast
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionMiddleEast");
            }
        }

        public static string ShippingRegionNorthAmerica
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionNorthAmerica");
            }
        }

        public static string ShippingRegionOceania
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionOceania");
            }
        }

        public static string ShippingRegionSouthAmerica
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionSouthAmerica");
            }
        }

        public static string ShippingRegionUK
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionUK");
            }
        }

        public static string ShippingRegionUS
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionUS");
            }
        }

        public static string ShippingRegionWillNotShip
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionWillNotShip");
            }
        }

        public static string ShippingRegionWorldwide
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingRegionWorldwide");
            }
        }

        /// <summary>
        /// Calculated and Free are the only two shipping-type labels this class offers.
        /// </summary>
        public static string ShippingTypeCalculated
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingTypeCalculated");
            }
        }

        public static string ShippingTypeFree
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("ShippingTypeFree");
            }
        }

        /// <summary>
        /// The SiteName group is read by EbaySiteIdToStringConverter.DoConvert, which maps each
        /// handled site id to one of these properties; the order of the properties here has no
        /// effect on that mapping.
        /// </summary>
        public static string SiteNameAustralia
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameAustralia");
            }
        }

        public static string SiteNameCanadaEnglish
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameCanadaEnglish");
            }
        }

        public static string SiteNameCanadaFrench
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameCanadaFrench");
            }
        }

        public static string SiteNameFrance
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameFrance");
            }
        }

        public static string SiteNameGermany
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameGermany");
            }
        }

        public static string SiteNameIndia
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameIndia");
            }
        }

        public static string SiteNameItaly
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameItaly");
            }
        }

        public static string SiteNameSingapore
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameSingapore");
            }
        }

        public static string SiteNameSpain
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameSpain");
            }
        }

        public static string SiteNameUnitedKingdom
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameUnitedKingdom");
            }
        }

        public static string SiteNameUnitedStates
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("SiteNameUnitedStates");
            }
        }

        /// <summary>
        /// The time-left converter passes these to String.Format, DaysHours with days then hours
        /// and DaysOnly with days alone, so their placeholders must follow that argument order.
        /// </summary>
        public static string TimeLeftDaysHours
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("TimeLeftDaysHours");
            }
        }

        public static string TimeLeftDaysOnly
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("TimeLeftDaysOnly");
            }
        }

        /// <summary>
        /// The converter returns this as plain text, with no format arguments, for a null span and
        /// for any span of zero or fewer seconds.
        /// </summary>
        public static string TimeLeftEnded
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("TimeLeftEnded");
            }
        }

        /// <summary>
        /// HoursMinutes receives hours then minutes and HoursOnly receives hours; the converter
        /// picks HoursOnly when the minute component is exactly 0.
        /// </summary>
        public static string TimeLeftHoursMinutes
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("TimeLeftHoursMinutes");
            }
        }

        public static string TimeLeftHoursOnly
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("TimeLeftHoursOnly");
            }
        }

        /// <summary>
        /// LessThanMinute is plain text used when not counting down; Minutes receives the minute
        /// component, MinutesSeconds receives minutes then seconds, and Seconds receives the second
        /// component alone.
        /// </summary>
        public static string TimeLeftLessThanMinute
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("TimeLeftLessThanMinute");
            }
        }

        public static string TimeLeftMinutes
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("TimeLeftMinutes");
            }
        }

        public static string TimeLeftMinutesSeconds
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("TimeLeftMinutesSeconds");
            }
        }

        public static string TimeLeftSeconds
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("TimeLeftSeconds");
            }
        }

        public static string TimeLeftZeroMinutes
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("TimeLeftZeroMinutes");
            }
        }

        /// <summary>
        /// The site-name converter returns this for any site id that has no case of its own.
        /// </summary>
        public static string Unavailable
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("Unavailable");
            }
        }

        /// <summary>
        /// These two NotPayable texts follow the same lookup pattern as the rest of the group and
        /// return text only.
        /// </summary>
        public static string NotPayableShippingUndefined
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotPayableShippingUndefined");
            }
        }

        public static string NotPayableUnsupportedCountry
        {
            get
            {
                return CommonStrings.ResourceManager.GetString("NotPayableUnsupportedCountry");
            }
        }
    }
}
