/*
 * Builds the fixed URL for an autocomplete lookup. The URL is the site base, then the version,
 * then one path segment for each of the keyword's first four characters, then .js.
 */
using System;
using System.Linq;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Services.Base;
using System.Net;

namespace eBay.Common.eBay.API.Services.Other
{
    public class GetAutoCompleteSuggestionsRequest : GenericRequest
    {
		private String _url;

		public string Keyword { get; set; }

		/// <summary>
		/// The URL is computed once, here. Changing Keyword afterwards does not change ApiUrl.
		/// </summary>
		public GetAutoCompleteSuggestionsRequest(string keyword, string version)
        {
			ResponseClass = typeof(GetAutoCompleteSuggestionsResponse);

			Keyword = keyword;

			System.Text.StringBuilder buff = new System.Text.StringBuilder(EbaySettings.Instance.CurrentSite.SearchCompleteUrlBase);
			buff.Append(version);
			if (!String.IsNullOrEmpty(keyword))
			{
			    // At most four characters are used. For example, the keyword "Ab cd" gives
			    // "/a/b/_2b/c". A null or empty keyword adds no segments, and the URL is then just
			    // the base, the version and ".js".
			    for (int i = 0, len = Math.Min(keyword.Length, 4); i < len; i++)
			    {
			        // Each character goes through formatKeyword, so it is lower case and escaped.
			        string c = formatKeyword(keyword.Substring(i, 1));
			        buff.Append("/");
			        buff.Append(c);
			    }
			}
			buff.Append(".js");

			_url = buff.ToString();
        }

		internal override String ApiUrl()
		{
			return _url;
		}

		/// <summary>
		/// After URL encoding, each % becomes _, and .,+,',:,&amp; are written as _ followed by a
		/// hex code. For example, a space encodes to + and then becomes _2b.
		/// </summary>
		private string formatKeyword(string keyword)
		{
			keyword = keyword.ToLower();
			keyword = WebUtility.UrlEncode(keyword);
			keyword = keyword.Replace("%", "_");
			keyword = keyword.Replace(".", "_2e");
			keyword = keyword.Replace("+", "_2b");
			keyword = keyword.Replace("'", "_27");
			keyword = keyword.Replace(":", "_3a");
			keyword = keyword.Replace("&", "_26");
			return keyword;
		}
    }
}
