using eBay.Common.eBay.API.Models;
using eBay.Common.Shared.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using eBay.Common.eBay.API.Support;
using System.Xml.Linq;
using System.Net;
using System.IO;


namespace eBay.Common.eBay.API.Services.Base
{
	/// <summary>
	/// Base response class for converting eBay request/response formatted raw output into more meaningful response object.
	/// </summary>
	public abstract class ApiResponse
	{
		/// <summary>
		/// Null until an error is parsed; callers check for null as well as for an empty list.
		/// </summary>
		public List<ApiError> ApiErrorList;
		private string _longErrorMessage = null;

		internal abstract void ParseCookies(CookieCollection cookies);
		internal abstract void ParseHeaders(WebHeaderCollection headers);

		internal abstract bool CanReadData();
		internal abstract void ReadDataFromStream(StreamReader streamReader, String contentType);

        public ApiError FirstApiErrorListEntry
        {
            get 
            {
                if (ApiErrorList != null && ApiErrorList.Count > 0)
                {
                    return ApiErrorList[0];
                }
                return null;
            }
           
        }

        /// <summary>
        /// Cached on first read, so errors added to the list afterwards do not change it.
        /// </summary>
        public String LongErrorMessage
        {
            get
            {
                if (_longErrorMessage == null && FirstApiErrorListEntry != null)
                {
                    _longErrorMessage = FirstApiErrorListEntry.Message;
                }

                return _longErrorMessage;
            }
        }

		public String Ack { get; set; }

        // General Meta Data
		public Int32 HttpStatusCode { get; set; }
		public Int64 ContentLength { get; set; }

        public DateTime? Timestamp { get; protected set; }

        public TimeSpan? ElapsedTime { get; set; }

        public DateTime? ServerRespondedTime { get; set; }

		// Origin Public Accessible Properties
		//
        public ApiRequest Request { get; set; }

		public virtual String ShortDebugDescription() 
		{
			StringBuilder sb = new StringBuilder();
			// Output looks like "<type> (GUID=...)" followed by a line holding the object's
			// default ToString.
			sb = sb.Append(GetType().ToString());

            if(Request != null)
                sb = sb.AppendLine(String.Format(" (GUID={0})", Request.UniqueId.ToString()));
            else
                sb = sb.AppendLine(" (GUID=unknown)");
            // base here is object, which avoids the XElement ToString problem described in
            // ToString below.
            sb = sb.Append(base.ToString());

			return sb.ToString();
        }

		public virtual String LongDebugDescription() 
		{
			StringBuilder sb = new StringBuilder();
			sb = sb.Append(ShortDebugDescription());
			sb = sb.Append(base.ToString());

			return sb.ToString();
		}

		public override String ToString() {
			// NOTE: XElement has a .ToString() at the most inherited level, which causes headaches for us if we call it here.
			// For example, if the API Response didn't parse the content node properly, then it won't be in a valid xmlNode state
			// which will result in an exception being thrown in XmlWriter.Create(sb, settings) which is called within the XElement 
			// .ToString() call.
			return base.ToString();
		}

		public virtual Boolean Success() {
			// Ack compares case-insensitively; a null Ack never counts as success.
			return (String.Compare(Ack, "Success", StringComparison.CurrentCultureIgnoreCase) == 0);
		}

		public virtual Boolean Warning() {
			return (String.Compare(Ack, "Warning", StringComparison.CurrentCultureIgnoreCase) == 0);
		}

		public virtual Boolean RecoverableApiError() {
			return false;
		}

		public virtual Boolean ReportableApiError() {
			return true;
		}

		/// <summary>
		/// Checks if the current Http Status Code is valid for parsing the content.  By default valid results are from within 
		/// the 200+ range.
		/// </summary>
		internal virtual Boolean HttpStatusCodeValidForParse() {
			// Integer division: any status from 200 through 299 gives 2, so 204 passes and 302
			// fails.
			if ((HttpStatusCode / 100) == 2) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns the error code of the first item in ApiError List. Optionally allows for passing a string which will
		/// be prepended to the final value. 
		/// This is used in conjuction with error codes specified at http://developer.ebay.com/DevZone/XML/docs/Reference/eBay/errors/<merchant-eBayErrorResponseCode>
		/// for things like analytics tracking.
		/// </summary>
		public virtual String ErrorCodeDescription() {
			return ErrorCodeDescription("");
		}

		/// <summary>
		/// The code is picked in this order: HTTP status, then exception ack, then the first API
		/// error. Examples: status 404 gives "H.404"; prefix "SOA" with error code 21 gives
		/// "SOA.21".
		/// </summary>
		public String ErrorCodeDescription(String inPrepend) 
		{
			// 0 is let through so that a response with no status set still reaches the ack and
			// error checks.
			if (HttpStatusCode != 200 && HttpStatusCode != 0)
			{
				return "H." + HttpStatusCode;
			}

			if (String.Compare(Ack, "Exception", StringComparison.CurrentCultureIgnoreCase) == 0 ||
				String.Compare(Ack, "WebException", StringComparison.CurrentCultureIgnoreCase) == 0) {
				return "EX";
			}

			if(ApiErrorList != null && FirstApiErrorListEntry != null) {
                ApiError firstApiErrorListEntry = FirstApiErrorListEntry;

				StringBuilder sb = new StringBuilder();

				if (inPrepend != null) {
					sb = sb.Append(inPrepend);
				}

				// An error with no code yields just the prefix, and no dot is added.
				if (!String.IsNullOrEmpty(firstApiErrorListEntry.ErrorCode))
				{
					sb = sb.Append("." + firstApiErrorListEntry.ErrorCode);
				}

				return sb.ToString();
			}

			return String.Empty;
		}

		/// <summary>
		/// Allows for "Post Processing" of an error.  Some response errors come in with very small snippets of data.  IE: (364 "Item is unavailable.")
		/// and we want to pump them up to "Longer" strings so that PO/etc can make sense of them.  Reason we'd do that for anyway is for reporting error strings into
		/// analytics stats.
		/// </summary>
		public virtual void PostProcessApiError(ApiError inApiError) { 
		// not implemented by default
		}

		public bool IsSuccessOrWarning()
		{
			return (Success() || Warning());
		}

		/// <summary>
		/// Matching is by request UniqueId; it is false when either side is null.
		/// </summary>
		public bool IsMatchingRequest(ApiRequest apiRequest)
		{
			var isMatch = false;

			if (apiRequest != null && this.Request != null)
			{
				isMatch = apiRequest.UniqueId.Equals(this.Request.UniqueId);
			}

			return isMatch;
		}

		public static bool IsResponseCurrent(ApiResponse response, ApiRequest request) {
			if (response == null || (response.IsMatchingRequest(request) == false)) {
				return false;
			}

			return true;
		}

		public static bool IsResponseSuccess(ApiResponse response) {
			if (response != null && response.Success() == true) {
				return true;
			}
			return false;
		}

		public bool HasWarning(int errorCode) {
			return HasWarning(Convert.ToString(errorCode));
		}

		public bool HasWarning(string errorCode) {
			if (ApiErrorList == null || ApiErrorList.Count == 0) {
				return false;
			}

			foreach (ApiError apiError in ApiErrorList) {
				// Only warning-severity entries match; error-severity entries with the same code
				// are ignored.
				if (apiError.IsWarningSeverity && !String.IsNullOrEmpty(apiError.ErrorCode) && apiError.ErrorCode.Equals(errorCode)) {
					return true;
				}
			}
			return false;
		}
	}
}
