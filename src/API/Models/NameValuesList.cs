/*
 * A list of NameValues that is searched by name, ignoring case under the current culture, plus a
 * flattener that joins every entry's values into one comma-separated string. Duplicate names are
 * allowed. XGet returns only the first match, while XExists(name, value) looks through every entry
 * with that name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace eBay.Common.eBay.API.Models
{
    public class NameValuesList : List<NameValues>
    {
        public NameValues XGet(string name)
        {
            // Stays null when the name is null or empty, or when no entry matches.
            NameValues nameValue = null;
            if (!string.IsNullOrEmpty(name))
            {
                foreach(NameValues nameVal in this)
                {
                    // An entry whose Name is null never matches.
                    if (name.Equals(nameVal.Name, StringComparison.CurrentCultureIgnoreCase))
                    {
                        nameValue = nameVal;
                        break;
                    }
                }
            }

            return nameValue;
        }

        public bool XExists(string name, string value)
        {
            if (!string.IsNullOrEmpty(name))
            {
                foreach (NameValues nameValue in this)
                {
                    if (name.Equals(nameValue.Name, StringComparison.CurrentCultureIgnoreCase) && nameValue.Values != null)
                    {
                        foreach (string val in nameValue.Values)
                        {
                            // A null value matches only a null element, because
                            // string.Equals(null, null) is true.
                            if (string.Equals(val, value, System.StringComparison.CurrentCultureIgnoreCase))
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        public bool XExists(string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                foreach (NameValues nameValue in this)
                {
                    if (name.Equals(nameValue.Name, StringComparison.CurrentCultureIgnoreCase))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The limit is checked only after a value is appended, so the result can overrun it by one
        /// value. With limit 5 and values "abcd" and "efgh", the length is 4 and then 10, so the
        /// result is "abcd, efgh".
        /// </summary>
        public string XGetValuesString(int characterLimit = 256)
        {
            if (Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                foreach (NameValues nValue in this)
                {
                    // Entries whose Values is null or empty add nothing, so a list holding only
                    // such entries yields an empty string, not null.
                    if (!nValue.HasValues)
                        continue;

                    foreach (string value in nValue.Values)
                    {
                        if (sb.Length <= 0)
                            sb.Append(value);
                        else
                            sb.AppendFormat(", {0}", value);

                        if (sb.Length > characterLimit)
                            break;
                    }

                    if (sb.Length > characterLimit)
                        break;
                }

                return sb.ToString();
            }

            return null;
        }
    }
}
