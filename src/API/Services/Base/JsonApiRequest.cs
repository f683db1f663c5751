using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Runtime.Serialization.Json;

namespace eBay.Common.eBay.API.Services.Base
{
	/// <summary>
	/// POSTs a DataContract object serialized as JSON, and asks for JSON in both directions.
	/// </summary>
	public abstract class JsonApiRequest : ApiRequest
    {
		#region Preparing for Request
		internal JsonApiRequest() {
		}

		internal virtual object GetSerializedObject()
        {
			// The default null means no body is written.
			return null;
		}

		internal override string HttpContentType() {
			return "application/json";
		}

		internal override void ConfigureURLRequestHeaders(HttpWebRequest urlRequest) {
			// Setup headers
			//
			// Method type
			urlRequest.Method = "POST";

			// Setup our content type
			urlRequest.ContentType = HttpContentType();

			SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-REQUEST-DATA-FORMAT", "JSON");
			SetRequestHeaderValue(urlRequest, "X-EBAY-SOA-RESPONSE-DATA-FORMAT", "JSON");
		}

		internal override void ConfigureURLRequestBody(HttpWebRequest urlRequest) {
			// Nothing to do here, instead we should use WriteDataToStream and write our content down the stream format
		}

		internal override bool CanWriteData() {
			return true;
		}

		internal override void WriteDataToStream(StreamWriter streamWriter) {
			try {
				object serializedObject = GetSerializedObject();
				if (serializedObject != null) {
					DataContractJsonSerializer dataContactJsonSerializer = new DataContractJsonSerializer(serializedObject.GetType());
					MemoryStream memoryStream = new MemoryStream();
					dataContactJsonSerializer.WriteObject(memoryStream, serializedObject);
					byte[] json = memoryStream.ToArray();
					// ContentLength counts characters, not bytes, so it is smaller than the byte
					// length when the text contains multi-byte UTF-8 characters.
					string jsonString = Encoding.UTF8.GetString(json, 0, (int)memoryStream.Length);
					ContentLength = jsonString.Length;
					streamWriter.Write(jsonString);
				}
			} catch (Exception) {
				// Rethrown so the send fails rather than going out with an empty body.
				throw;
			}
		}
		#endregion
	}
}
