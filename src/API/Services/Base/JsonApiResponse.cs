using System;
using System.IO;
using System.Net;
using System.Text;
using eBay.Common.Shared.Logging;
using System.Runtime.Serialization.Json;

namespace eBay.Common.eBay.API.Services.Base
{
    /// <summary>
    /// Abstract base class for representing an http response that is parsed
    /// from Json. This class offers no fields or properties. It is up to
    /// subclasses to provide this. This class just presents methods that a
    /// client can call to check if the response call succeeded.
    /// </summary>
    public abstract class JsonApiResponse : ApiResponse
    {
        internal object _deserializedObject;
        internal string _json;

        internal JsonApiResponse()
            : base()
        {
        }

        /// <summary>
        /// Returns null unless a subclass overrides it, and SetupFromResponse deserializes nothing
        /// when the type is null.
        /// </summary>
        internal virtual Type GetDeserializedType()
        {
            return null;
        }


        /// <summary>
        /// Runs once the raw JSON is stored in _json. It fills _deserializedObject with an instance
        /// of the type GetDeserializedType returns.
        /// </summary>
        internal virtual void SetupFromResponse()
        {
            Type type = GetDeserializedType();
            
            if (type != null)
            {
                DataContractJsonSerializer js = new DataContractJsonSerializer(type);
                // Turns the JSON back into UTF-8 bytes because DataContractJsonSerializer reads
                // from a stream, not from a string.
                var bytes = Encoding.UTF8.GetBytes(_json);

                using (MemoryStream ms = new MemoryStream(bytes))
                {
                    _deserializedObject = js.ReadObject(ms);
                }
            }
        }

        internal override void ParseCookies(CookieCollection cookies)
        {
            // ignore for JSON
        }

        internal override void ParseHeaders(WebHeaderCollection headers)
        {
            // ignore for JSON - although this could be done to the Http Response headers
        }

        internal override bool CanReadData()
        {
            return true;
        }

        /// <summary>
        /// Only replies whose content type starts with "application/json" are read, compared
        /// ignoring case. Any other content type leaves _json null and sets no Ack.
        /// </summary>
        internal override void ReadDataFromStream(StreamReader streamReader, string contentType)
        {
            if (contentType.StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
            {
                _json = streamReader.ReadToEnd();

                // fix up ContentLength in case it was not already set
                if (ContentLength < 0)
                {
                    // Falls back to the character count of the text, which can differ from the
                    // byte count for non-ASCII text.
                    ContentLength = _json.Length;
                }

                // Try to log the Json if the reponse message is for JSON...
                if (LoggingManager.Instance.IsClassLogged(LoggingSource.Api, this))
                {

                    // Write the message to the trace log
                    if (LoggingManager.Instance.IsLevelLogged(LoggingSource.Api, LoggingLevel.DebugVerbose))
                    {
                        LoggingManager.Instance.LogApi(LoggingLevel.Debug, this, LongDebugDescription());
                    }
                    else if (LoggingManager.Instance.IsLevelLogged(LoggingSource.Api, LoggingLevel.Debug))
                    {
                        LoggingManager.Instance.LogApi(LoggingLevel.Debug, this, ShortDebugDescription());
                    }
                }

                // Runs only after _json is set, because SetupFromResponse deserializes from it.
                SetupFromResponse();

                // "compute" this field
                this.Ack = "Success";
            }
        }

        /// <summary>
        /// Gives the short description plus the raw JSON when it was read, or else the base
        /// ToString text.
        /// </summary>
        public override string LongDebugDescription()
        {
            StringBuilder result = new StringBuilder();
            result.Append(ShortDebugDescription());

            if (_json != null)
            {
                result.Append(_json);
            }
            else
            {
                result.Append(base.ToString());
            }

            return result.ToString();
        }
    }
}
