/*
 * Extension methods on XElement that read the text of one named child element and convert it to a
 * string, string array, int, long, double, bool, DateTime or TimeSpan. Most readers come in pairs:
 * the overload taking an XNamespace and a local name builds an XName and delegates to the XName
 * overload, which does the work. Each reader looks only at the first matching child and returns
 * the caller's default, or null for the nullable variants, when that child is missing; the numeric
 * and bool readers do the same when conversion throws. Dates and durations are delegated to
 * ParseUtils.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Support
{
    public static class XElementExt
    {
        public static string GetChildString(this XElement source, XNamespace ns, string nodeName, string defaultValue = null)
        {
            // XName.Get with ns.ToString() puts the child in that namespace; XNamespace.None gives
            // an empty string, which means no namespace.
            return GetChildString(source, XName.Get(nodeName, ns.ToString()), defaultValue);
        }

        public static string GetChildString(this XElement source, XName name, string defaultValue = null)
        {
            string result = defaultValue; // default to null
            XElement element = source.Element(name);
            if (element != null)
            {
                // Value concatenates all descendant text, so an empty element yields an empty
                // string rather than the default.
                result = element.Value;
            }

            return result;
        }

        public static string[] GetChildrenStringArray(this XElement source, XNamespace ns, string nodeName, string[] defaultValue = null)
        {
            return GetChildrenStringArray(source, XName.Get(nodeName, ns.ToString()), defaultValue);
        }

        public static string[] GetChildrenStringArray(this XElement source, XName name, string[] defaultValue = null)
        {
            string[] result = defaultValue; // default to null
            // Elements never returns null, so only the Count check decides; when no children
            // match, defaultValue is returned instead of an empty array.
            IEnumerable<XElement> elements = source.Elements(name) as IEnumerable<XElement>;
            if (elements != null && elements.Count() > 0)
            {
                result = elements.Select(loc => loc.Value).ToArray<string>();
            }

            return result;
        }

        public static int GetChildInteger(this XElement source, XNamespace ns, string nodeName, int defaultValue = -1)
        {
            return GetChildInteger(source, XName.Get(nodeName, ns.ToString()), defaultValue);
        }

        public static int? GetChildIntegerNullable(this XElement source, XName name)
        {
            int? result = null; // default to null
            XElement element = source.Element(name);
            if (element != null)
            {
                try
                {
                    // Convert.ToInt32 parses with the current culture; empty or non-numeric text
                    // and values outside Int32 range throw and leave the result null.
                    result = Convert.ToInt32(element.Value);
                }
                catch
                {
                    // Recover gracefully from input strings that cannot be parsed.
                }
            }

            return result;
        }

        public static int GetChildInteger(this XElement source, XName name, int defaultValue = -1)
        {
            // Because -1 is the default, a child holding "-1" cannot be told apart from a missing
            // or unparseable one.
            int result = defaultValue; // default to -1
            XElement element = source.Element(name);
            if (element != null)
            {
                try
                {
                    result = Convert.ToInt32(element.Value);
                }
                catch
                {
                    // Recover gracefully from input strings that cannot be parsed.
                }
            }

            return result;
        }

        public static long GetChildLong(this XElement source, XNamespace ns, string nodeName, int defaultValue = -1)
        {
            return GetChildLong(source, XName.Get(nodeName, ns.ToString()), defaultValue);
        }

        public static long GetChildLong(this XElement source, XName name, int defaultValue = -1)
        {
            // The int default is widened to long, so a default outside Int32 range cannot be
            // passed in.
            long result = defaultValue; // default to -1
            XElement element = source.Element(name);
            if (element != null)
            {
                try
                {
                    result = Convert.ToInt64(element.Value);
                }
                catch
                {
                    // Recover gracefully from input strings that cannot be parsed.
                }
            }

            return result;
        }

        public static double GetChildDouble(this XElement source, XNamespace ns, string nodeName, double defaultValue = 0.0)
        {
            return GetChildDouble(source, XName.Get(nodeName, ns.ToString()), defaultValue);
        }

        public static double GetChildDouble(this XElement source, XName name, double defaultValue = 0.0)
        {
            double result = defaultValue; // default to 0.0
            XElement element = source.Element(name);
            if (element != null)
            {
                try
                {
                    // Unlike the integer readers, this parses with the invariant culture, so "2.5"
                    // reads as 2.5 whatever the machine's locale.
                    result = Convert.ToDouble(element.Value, CultureInfo.InvariantCulture);
                }
                catch
                {
                    // Recover gracefully from input strings that cannot be parsed.
                }
            }

            return result;
        }

        public static bool GetChildBool(this XElement source, XNamespace ns, string nodeName, bool defaultValue = false)
        {
            return GetChildBool(source, XName.Get(nodeName, ns.ToString()), defaultValue);
        }

        public static bool GetChildBool(this XElement source, XName name, bool defaultValue = false)
        {
            bool result = defaultValue; // default to false
            XElement element = source.Element(name);
            if (element != null)
            {
                try
                {
                    // Convert.ToBoolean accepts only "true" or "false", ignoring case and
                    // surrounding white space; XML-style "1" or "0" throws and leaves the default.
                    result = Convert.ToBoolean(element.Value);
                }
                catch
                {
                    // Recover gracefully from input strings that cannot be parsed.
                }
            }

            return result;
        }

        public static bool? GetChildBoolNullable(this XElement source, XName name)
        {
            // note that this function provides a nullable return type instead of a default value
            bool? result = null; // default to null
            XElement element = source.Element(name);
            if (element != null)
            {
                try
                {
                    result = Convert.ToBoolean(element.Value);
                }
                catch
                {
                    // Recover gracefully from input strings that cannot be parsed.
                }
            }

            return result;
        }

        public static DateTime? GetChildDateTime(this XElement source, XNamespace ns, string nodeName, DateTime? defaultValue = default(DateTime?))
        {
            return GetChildDateTime(source, XName.Get(nodeName, ns.ToString()), defaultValue);
        }

        public static DateTime? GetChildDateTime(this XElement source, XName name, DateTime? defaultValue = default(DateTime?))
        {
            DateTime? result = defaultValue; // default to null
            XElement element = source.Element(name);
            if (element != null)
            {
                // A present child always replaces the default with ParseDateTime's result, so
                // unparseable text yields null even when a non-null default was passed.
                result = ParseUtils.ParseDateTime(element.Value);
            }

            return result;
        }

        public static TimeSpan? GetChildTimeSpan(this XElement source, XNamespace ns, string nodeName, TimeSpan? defaultValue = default(TimeSpan?))
        {
            return GetChildTimeSpan(source, XName.Get(nodeName, ns.ToString()), defaultValue);
        }

        public static TimeSpan? GetChildTimeSpan(this XElement source, XName name, TimeSpan? defaultValue = default(TimeSpan?))
        {
            TimeSpan? result = defaultValue; // default to null
            XElement element = source.Element(name);
            if (element != null)
            {
                // ParseTimeLeft never returns null, so a present child always gives a value;
                // unparseable text gives TimeSpan.Zero, not the default.
                result = ParseUtils.ParseTimeLeft(element.Value);
            }

            return result;
        }
    }
}
