/*
 * Request with no body or content type: it sets no headers, writes nothing and reports a content
 * length of zero.
 */
using System.Net;
using System.IO;

namespace eBay.Common.eBay.API.Services.Base
{
	public abstract class GenericRequest : ApiRequest
    {
		internal override string HttpContentType() {
			return null;
        }

		internal override void ConfigureURLRequestHeaders(HttpWebRequest urlRequest) {
			// DO NOTHING
		}

		internal override void ConfigureURLRequestBody(HttpWebRequest urlRequest) {
			// DO NOTHING
		}

		internal override bool CanWriteData() {
			return false;
		}

		/// <summary>
		/// CanWriteData returns false; this only zeroes ContentLength.
		/// </summary>
		internal override void WriteDataToStream(StreamWriter streamWriter) {
			ContentLength = 0;
		}
	}
}
