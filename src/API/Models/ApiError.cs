/*
 * Carries one API error: its category, code, domain, severity, message and string-pair parameters.
 * The Is properties classify it by comparing Category or Severity case-insensitively under the
 * current culture, so a null Category or Severity makes them false. HasUrlParameter rests on
 * UrlParameter's scan of the parameters.
 */
using System;
using System.Collections.Generic;

namespace eBay.Common.eBay.API.Models
{
        public class ApiError
        {
                public String Category { get; set; }

                public String ErrorCode { get; set; }

                public String Domain { get; set; }

                public String Subdomain { get; set; }

                public string Severity { get; set; }

                public List<Tuple<String, String>> ParametersList { get; set; }

                public string Message { get; set; }

                public bool IsApplicationError => string.Equals("Application", Category, StringComparison.CurrentCultureIgnoreCase);

                public bool IsSecurityError => string.Equals("Security", Category, StringComparison.CurrentCultureIgnoreCase);

                public bool IsCoreRuntimeError => string.Equals("CoreRuntime", Category, StringComparison.CurrentCultureIgnoreCase);

                public bool IsRawError => string.Equals("RawAPIError", Category, StringComparison.CurrentCultureIgnoreCase);

                public bool IsExceptionError => string.Equals("ExceptionAPIError", Category, StringComparison.CurrentCultureIgnoreCase);

                public bool IsWarningSeverity => string.Compare(Severity, "Warning", StringComparison.CurrentCultureIgnoreCase) == 0;

                public bool HasUrlParameter => !string.IsNullOrEmpty(UrlParameter);

                /// <summary>
                /// Returns the second item of the first parameter whose value starts with "http" in
                /// any letter case. It returns null when the list is null or nothing matches.
                /// </summary>
                public string UrlParameter
                {
                        get
                        {
                                if (ParametersList != null)
                                {
                                        // The scan follows list order, so when two values start
                                        // with http the earlier one wins.
                                        foreach (var tuple in ParametersList)
                                        {
                                                if (tuple.Item2.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                                                {
                                                        return tuple.Item2;
                                                }
                                        }
                                }

                                return null;
                        }
                }
        }
}
