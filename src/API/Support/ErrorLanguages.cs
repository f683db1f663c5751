/*
 * Holds serializable lists of valid error languages and language-to-code pairs, with a lookup from
 * a language name to its code.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace eBay.Common.eBay.API.Support
{
    [DataContract]
    public class ErrorLanguages
    {
        [DataMember]
        public List<string> ValidErrorLanguages;
        [DataMember]
        public List<ErrorLanguageCode> ErrorLanguageCodes;

        /// <summary>
        /// Scans ErrorLanguageCodes in order with an ordinal, case-sensitive comparison and returns
        /// the first matching Code. Empty input, a null list or no match gives null.
        /// </summary>
        public string FindCode(string language)
        {
            if(!string.IsNullOrEmpty(language) && ErrorLanguageCodes != null)
            {
                foreach (var lc in ErrorLanguageCodes)
                    if (string.Equals(language, lc.Language))
                        return lc.Code;
            }
            return null;
        }
    }

    [DataContract]
    public class ErrorLanguageCode
    {
        [DataMember]
        public string Language;
        [DataMember]
        public string Code;
    }
}
