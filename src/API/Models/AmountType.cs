/*
 * Represents a money value as a double with an optional currency code, and turns it into display
 * text through SiteCurrency's symbol table. Equals, GetHashCode and the AmountType == operator
 * compare Value and CurrencyID together. The ordering operators and the int overloads look at
 * Value alone and ignore currency. Both + operators change the left operand in place and return
 * it, while MultiplyBy and AmountTypeByDividingByUnitQuantity build new instances. ToString,
 * FormattedLong, FormattedShort and TryFormat all end in Format, which picks a symbol by exact
 * currency code and otherwise falls back to the raw code.
 */
using System;

namespace eBay.Common.eBay.API.Models
{
        /// <summary>
        /// Amount
        /// </summary>
        public class AmountType
        {
                public double Value { get; set; }
                /// <summary>
                /// A null or unknown code is allowed; Format then prints the number alone, or the
                /// raw code followed by the number.
                /// </summary>
                public String CurrencyID { get; set; }

                public AmountType()
                {
                        Value = 0;
                        CurrencyID = null;
                }

                public AmountType(double value, String currencyID = null)
                {
                        Value = value;
                        CurrencyID = currencyID;
                }

                /// <summary>
                /// Copies both fields from a; with a null argument the new instance keeps the
                /// defaults, Value 0 and CurrencyID null, and nothing is thrown.
                /// </summary>
                public AmountType(AmountType a)
                {
                        if (a != null)
                        {
                                Value = a.Value;
                                CurrencyID = a.CurrencyID;
                        }
                }

                public override string ToString()
                {
                        return Format(CurrencyID, Value, true);
                }

                public override bool Equals(object obj)
                {
                        if (obj == null)
                        {
                                return false;
                        }

                        // Requires the exact same runtime type, so a subclass instance never
                        // equals a base AmountType, even when its fields match.
                        if (obj.GetType() != this.GetType())
                        {
                                return false;
                        }

                        AmountType aAmount = (AmountType)obj;
                        // Value is compared with exact double equality and CurrencyID ordinally
                        // and case-sensitively, so 0.1 + 0.2 does not equal 0.3 and "usd" does not
                        // equal "USD".
                        if (aAmount.Value == Value && string.Equals(aAmount.CurrencyID, CurrencyID))
                        {
                                return true;
                        }

                        return false;
                }

                public override int GetHashCode()
                {
                        // Hashes the same two fields that Equals compares; a null CurrencyID
                        // contributes 0.
                        return Value.GetHashCode() ^ (CurrencyID == null ? 0 : CurrencyID.GetHashCode());
                }

                //---------------------------------------------------
                // Operator Overrides
                //---------------------------------------------------

                public static bool operator <(AmountType a, AmountType b)
                {
                        // Compares Value only and ignores currency; a null on either side gives
                        // false rather than throwing.
                        if (a != null && b != null && a.Value < b.Value)
                        {
                                return true;
                        }

                        return false;
                }

                public static bool operator ==(AmountType a, AmountType b)
                {
                        // Two nulls, or the same instance, are equal. The object casts keep these
                        // checks from calling this operator recursively.
                        if ((object)a == (object)b)
                        {
                                return true;
                        }

                        if ((object)a == null || (object)b == null)
                        {
                                return false;
                        }

                        // Unlike Equals, this does not check runtime type, so a subclass instance
                        // with matching Value and CurrencyID compares equal here.
                        if (a.Value == b.Value && a.CurrencyID == b.CurrencyID)
                        {
                                return true;
                        }

                        return false;
                }

                public static bool operator !=(AmountType a, AmountType b)
                {
                        // Defined as the negation of the == operator above, so it handles null the
                        // same way: two nulls are not unequal.
                        if (a == b)
                        {
                                return false;
                        }

                        return true;
                }

                /// <summary>
                /// Compares Value to an integer and ignores currency; an amount of 0.0 in any
                /// currency equals 0, and a null amount never does.
                /// </summary>
                public static bool operator ==(AmountType a, int n)
                {
                        if (a == null)
                        {
                                return false;
                        }

                        if (a.Value == n)
                        {
                                return true;
                        }

                        return false;
                }

                public static bool operator !=(AmountType a, int n)
                {
                        if (a.Value != n)
                        {
                                return true;
                        }

                        return false;
                }

                public static bool operator >(AmountType a, AmountType b)
                {
                        if (a.Value > b.Value)
                        {
                                return true;
                        }

                        return false;
                }

                /// <summary>
                /// The integer comparisons check Value only; a null amount gives false for both
                /// &gt; and &lt;, so a null is neither above nor below any number.
                /// </summary>
                public static bool operator >(AmountType a, int n)
                {
                        if (a == null)
                        {
                                return false;
                        }

                        if (a.Value > n)
                        {
                                return true;
                        }

                        return false;
                }

                public static bool operator <(AmountType a, int n)
                {
                        if (a == null)
                        {
                                return false;
                        }

                        if (a.Value < n)
                        {
                                return true;
                        }

                        return false;
                }

                public static AmountType operator +(AmountType amount, double d)
                {
                        if (amount == null)
                        {
                                return null;
                        }

                        // Adds into the existing instance and returns it, so after c = a + 1.5
                        // both a and c refer to one object whose Value grew by 1.5.
                        amount.Value += d;

                        return amount;
                }

                public static AmountType operator +(AmountType amount, AmountType d)
                {
                        if (amount == null)
                        {
                                return null;
                        }

                        // Adds d.Value without looking at d.CurrencyID and keeps amount's
                        // currency; as with the double overload, the left operand is modified in
                        // place.
                        amount.Value += d.Value;

                        return amount;
                }

                //-----------------------------------------------
                // Static Utility Methods
                //-----------------------------------------------

                public string FormattedLong => Format(CurrencyID, Value, true);

                /// <summary>
                /// The short form uses the compact symbol, for example "$" for USD instead of "US
                /// $".
                /// </summary>
                public string FormattedShort => Format(CurrencyID, Value, false);

                /// <summary>
                /// Returns a new amount rounded to two decimals with Math.Round's default banker's
                /// rounding. For example, 10 over 3 gives 3.33, and a per-unit 0.125 rounds to
                /// 0.12. A unitQuantity of 0 follows double division and yields infinity or NaN
                /// instead of an exception.
                /// </summary>
                public AmountType AmountTypeByDividingByUnitQuantity(double unitQuantity)
                {
                        // calculate the amount
                        double unitValue = Math.Round((Value / unitQuantity), 2);

                        // create the AmountType object with the new value
                        return new AmountType(unitValue, CurrencyID);
                }

                /// <summary>
                /// Gets a currency symbol string given a currency code.
                /// </summary>
                /// <param name="currencyId">The currency code.</param>
                /// <param name="longFormat">if set to <c>true</c> gets the long format symbol.</param>
		/// <returns>The currency symbol.</returns>
                public static string GetCurrencySymbol(string currencyId, bool longFormat = false)
                {
                        // Delegates to SiteCurrency, which returns the code itself when it has no
                        // entry for it.
                        return SiteCurrency.GetCurrencySymbol(currencyId, longFormat);
                }

                /// <summary>
                /// check if localization currency is EURO from ISO 4217 Code
                /// http://www.currency-iso.org/iso_index/iso_tables/iso_tables_a1.htm
                /// </summary>
                /// <param name="currencyId"></param>
                /// <returns></returns>
                public static bool IsEuroSymbol(string currencyId)
                {
                        // Matches case-insensitively under the current culture, so "eur" and "Eur"
                        // count; null or empty gives false.
                        return !String.IsNullOrEmpty(currencyId)
                               && currencyId.Equals("EUR", StringComparison.CurrentCultureIgnoreCase);
                }

                /// <summary>
                /// check if localization currency is POUND STERLING from ISO 4217 Code
                /// http://www.currency-iso.org/iso_index/iso_tables/iso_tables_a1.htm
                /// </summary>
                /// <param name="currencyId"></param>
                /// <returns></returns>
                public static bool IsPoundSymbol(string currencyId)
                {
                        return !String.IsNullOrEmpty(currencyId)
                               && currencyId.Equals("GBP", StringComparison.CurrentCultureIgnoreCase);
                }

                public static string TryFormat(AmountType amount, bool longFormat = true)
                {
                        // A null amount gives an empty string. longFormat defaults to true here
                        // but to false in Format.
                        return amount != null
                                       ? Format(amount.CurrencyID, amount.Value, longFormat)
                                       : String.Empty;
                }

                public static String Format(string currencyId, double value, bool longFormat = false)
                {
                        string retVal = string.Empty;

                        // The lookup is exact and case-sensitive, so "usd" finds no entry and
                        // falls into the raw-code branch below.
                        var currency = SiteCurrency.GetSiteCurrency(currencyId);

                        if (currency == null)
                        {
                                if (!string.IsNullOrEmpty(currencyId))
                                {
                                        // For an unknown code the code is prefixed with no space;
                                        // JPY and 1500 give "JPY1,500.00" under a culture with
                                        // comma grouping and two decimals.
                                        retVal = $"{currencyId}{value.ToString("N")}";
                                }
                                else
                                {
                                        // With no code at all only the number is printed, for
                                        // example "12.50".
                                        retVal = value.ToString("N");
                                }
                        }
                        else
                        {
                                if (longFormat)
                                {
                                        // "N" formatting follows the current culture's separators
                                        // and decimal count, so the same amount can render
                                        // differently on devices with different cultures.
                                        retVal = $"{currency.SymbolLong}{value.ToString("N")}";
                                }
                                else
                                {
                                        retVal = $"{currency.Symbol}{value.ToString("N")}";
                                }
                        }
                        return retVal;
                }

                public static bool HasNonZeroValue(AmountType amount)
                {
                        // Only strictly positive values count, so a zero or negative amount, or a
                        // null reference, returns false.
                        return amount != null && amount.Value > 0;
                }

                /// <summary>
                /// Returns a new AmountType object whose value is the result of 
                /// multiplying a given AmountType object by the quantity
                /// </summary>
                public static AmountType MultiplyBy(AmountType amount, int quantity)
                {
                        // Builds a new instance and leaves the input untouched; 2.50 times 3 gives
                        // 7.5 in the same currency, and a null amount gives null.
                        return amount == null ? null : new AmountType(amount.Value * quantity, amount.CurrencyID);
                }
        }
}
