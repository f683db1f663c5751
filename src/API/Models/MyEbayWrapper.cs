/*
 * Small model types: a shipping cost paired with a local-pickup flag, a generic name and value
 * pair that raises change notifications, and a list of string pairs with lookup by name. NameValue
 * equality and hashing both combine Name and Value, so equal pairs produce equal hash codes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using eBay.Common.Shared.Models;

namespace eBay.Common.eBay.API.Models
{
    public class MyEbayShippingServiceOption
    {
        public AmountType ShippingServiceCost { get; set; }
        public bool LocalPickup { get; set; }
    }

    public class NameValue<T> : BindableBase
    {
        private String _name;
        public String Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }
        private T _value;
        public T Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public NameValue()
        {
        }

        public NameValue(String name, T value)
        {
            _name = name;
            _value = value;
        }

        /// <summary>
        /// Both branches use the same rule.
        /// </summary>
        public override Boolean Equals(object obj)
        {
            // Reference equality first, then an exact runtime type match, so a NameValue<string>
            // never equals a NameValue<object> with the same content.
            if (this == obj)
                return true;

            if (obj == null)
                return false;

            if (obj.GetType() != this.GetType())
                return false;

            var that = obj as NameValue<T>;
            if (that.Value != null && that.Value is String)
            {
                // Name compares ordinally and with case; Value uses Object.Equals, which treats
                // two nulls as equal.
                return String.Equals(this.Name, that.Name) && Object.Equals(this.Value, that.Value);
            }
            else
            {
                return String.Equals(this.Name, that.Name) && Object.Equals(this.Value, that.Value);
            }
        }

        public override int GetHashCode()
        {
            // Combines the same two members Equals compares, with null counting as 0.
            return (Name == null ? 0 : Name.GetHashCode()) ^ (Value == null ? 0 : Value.GetHashCode());
        }
    }

    public class NameValueList : List<NameValue<String>>
    {
        /// <summary>
        ///     Returns the value associated with the given name or <c>null</c> if not found.
        /// </summary>
        public String XGet(String name)
        {
            // Linear search returning the first pair whose Name matches ignoring case; a null or
            // empty name returns null without searching, and a duplicate name later in the list is
            // never reached.
            String value = null;
            if (!String.IsNullOrEmpty(name))
            {
                foreach (NameValue<String> nameValue in this)
                {
                    // A null nameValue.Name makes this Equals return false rather than throw, so
                    // unnamed entries are skipped.
                    if (name.Equals(nameValue.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        value = nameValue.Value;
                        break;
                    }
                }
            }
            return value;
        }
    }
}
