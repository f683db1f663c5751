/*
 * Response that ignores cookies, headers and body; CanReadData returns false.
 */
using System.Net;
using System.IO;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Base
{
	public abstract class GenericResponse : ApiResponse
    {
		internal override void ParseCookies(CookieCollection cookies) {
			// DO NOTHING
		}

		internal override void ParseHeaders(WebHeaderCollection headers) {
			// DO NOTHING
		}

		internal override bool CanReadData() {
			return false;
		}

		internal override void ReadDataFromStream(StreamReader streamReader, string contentType) {
			// A negative length such as -1 is clamped to 0.
			if (ContentLength < 0) {
				ContentLength = 0;
			}
		}
	}
}
