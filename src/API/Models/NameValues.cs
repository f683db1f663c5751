/*
 * A named list of string values that other models use for specifics and picture lookups. Its
 * properties go through BindableBase.SetProperty, but the constructors write the fields directly.
 * Values may be null, and every value lookup ignores case under the current culture.
 */
using System.Collections.Generic;
using System.Text;

using eBay.Common.Shared.Models;

namespace eBay.Common.eBay.API.Models
{
    public class NameValues : BindableBase
    {
    #region Property: Name

        private string _name;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

    #endregion

    #region Property: Values

        private List<string> _values;

        public List<string> Values
        {
            get { return _values; }
            set { SetProperty(ref _values, value); }
        }
    #endregion

    #region Property: HasValues

        public bool HasValues
        {
            // False both when no list was ever assigned and when the list is empty.
            get { return _values != null && _values.Count > 0; }
        }

    #endregion

    #region Property: ValuesString

        public string ValuesString
        {
            get
            {
                if (HasValues)
                {
                    StringBuilder sb = new StringBuilder();

                    foreach (string value in this.Values)
                    {
                        // Only the first piece of text is appended without a separator, so ["Red",
                        // "Blue"] gives "Red, Blue". A leading empty string leaves the builder
                        // empty, so ["", "Blue"] gives "Blue".
                        if (sb.Length <= 0)
                            sb.Append(value);
                        else
                            sb.AppendFormat(", {0}", value);
                    }

                    return sb.ToString();
                }

                // Returns null rather than an empty string when there are no values.
                return null;
            }
        }

    #endregion

    #region Method: Exists

        public bool Exists(string value)
        {
            // A null or empty query returns false, even if the list holds an empty string.
            if (!string.IsNullOrEmpty(value) && this.Values != null)
            {
                foreach (string val in this.Values)
                {
                    if (string.Equals(val, value, System.StringComparison.CurrentCultureIgnoreCase))
                        return true;
                }
            }

            return false;
        }

    #endregion

    #region Constructors

        public NameValues()
            : base()
        {

        }

        public NameValues(string name, string value)
        {
            _name = name;
            // A null or empty value leaves _values null, so HasValues is false for such an
            // instance.
            if (!string.IsNullOrEmpty(value))
            {
                _values = new List<string>();
                _values.Add(value);
            }

        }

        public NameValues(string name, List<string> values)
        {
            _name = name;
            // The caller's list object is stored as is, so later changes to it show through
            // Values.
            _values = values;
        }

    #endregion
    }
}
