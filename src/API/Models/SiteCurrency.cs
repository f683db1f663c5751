/*
 * Keeps a constant table of seven currencies, each with a code, a short symbol and a long symbol,
 * and answers lookups by code. The table is built on the first read of SiteCurrencyList and reused
 * afterwards through the static field. GetSiteCurrency scans the table with an exact,
 * case-sensitive match. GetCurrencySymbol builds on it and returns the code itself when no entry
 * matches.
 */
using System.Collections.Generic;

namespace eBay.Common.eBay.API.Models
{
        /// <summary>
        /// Internal, so code outside this assembly reaches these symbols through AmountType's
        /// public static methods.
        /// </summary>
        internal class SiteCurrency
        {
                /// <summary>
                /// The setters are private, so code outside the class cannot alter an entry after
                /// construction.
                /// </summary>
                public string CurrencyId { get; private set; }

                public string Symbol { get; private set; }

                public string SymbolLong { get; private set; }

                /// <summary>
                /// Gets the list of site currencies.
                /// </summary>
                protected static List<SiteCurrency> SiteCurrencyList
                {
                        get
                        {
                                // Built lazily on first access; once the field is set, later reads
                                // return the same list instance.
                                if (_siteCurrencyList == null)
                                {
                                        List<SiteCurrency> list = new List<SiteCurrency>();
                                        list.Add(new SiteCurrency("USD", "$", "US $"));
                                        list.Add(new SiteCurrency("AUD", "A$", "AU $"));
                                        list.Add(new SiteCurrency("CAD", "C$", "C $"));
                                        list.Add(new SiteCurrency("GBP", "£", "£"));
                                        list.Add(new SiteCurrency("EUR", "€", "€"));
                                        list.Add(new SiteCurrency("SGD", "S$", "SGD $"));
                                        list.Add(new SiteCurrency("INR", "₹", "₹"));

                                        // The list is filled before it is assigned to the field,
                                        // so the field goes from null straight to the full table.
                                        _siteCurrencyList = list;
                                }

                                return _siteCurrencyList;
                        }
                }

                /// <summary>
                /// Protected, so a subclass can reach the table directly; null means the table has
                /// not been built yet.
                /// </summary>
                protected static List<SiteCurrency> _siteCurrencyList;

                /// <summary>
                /// Initializes a new instance of the <see cref="SiteCurrency"/> class.
                /// </summary>
                /// <param name="currencyId">The currency identifier.</param>
                /// <param name="symbol">The symbol.</param>
                /// <param name="symbolLong">The symbol long.</param>
                protected SiteCurrency(string currencyId, string symbol, string symbolLong)
                {
                        CurrencyId = currencyId;
                        Symbol = symbol;
                        SymbolLong = symbolLong;
                }

                /// <summary>
                /// Gets the site currency from the currency ID.
                /// </summary>
                /// <param name="currencyId">The currency identifier.</param>
                /// <returns>The site currency.</returns>
                public static SiteCurrency GetSiteCurrency(string currencyId)
                {
                        SiteCurrency siteCurrency = null;
                        if (!string.IsNullOrEmpty(currencyId))
                        {
                                // Reading the SiteCurrencyList property here forces the lazy
                                // build, which is why the loop can then iterate the backing field
                                // directly.
                                if (SiteCurrencyList != null)
                                {
                                        foreach (var siteCur in _siteCurrencyList)
                                        {
                                                // Uses ordinal, case-sensitive equality, so "USD"
                                                // matches but "usd" returns null; null or empty
                                                // input also returns null.
                                                if (currencyId == siteCur.CurrencyId)
                                                {
                                                        siteCurrency = siteCur;
                                                        break;
                                                }
                                        }
                                }
                        }

                        return siteCurrency;
                }

                /// <summary>
                /// Gets a currency symbol string given a currency code.
                /// </summary>
                /// <param name="currencyId">The currency code.</param>
                /// <param name="longFormat">if set to <c>true</c> gets the long format symbol.</param>
                /// <returns>The currency symbol.</returns>
                public static string GetCurrencySymbol(string currencyId, bool longFormat = false)
                {
                        // "AUD" gives "AU $" with longFormat and "A$" without. An unlisted code
                        // such as "JPY" comes back unchanged, and null stays null.
                        SiteCurrency siteCurrency = GetSiteCurrency(currencyId);
                        if (siteCurrency != null)
                        {
                                if (longFormat)
                                {
                                        return siteCurrency.SymbolLong;
                                }

                                return siteCurrency.Symbol;
                        }

                        return currencyId;
                }
        }
}
