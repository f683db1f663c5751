using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Linq;
using System.Text;

using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.Shared.Logging;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;

namespace eBay.Common.eBay.API.Services
{
	/// <summary>
	/// Drives one service call through its async stages: request stream, then response, then a
	/// single callback. A new instance is made per call, so the fields below hold that call's state
	/// between the async steps.
	/// </summary>
	public class EbayConnector
	{
		public delegate void RequestCompleted(ApiResponse response);
		protected HttpWebRequest httpWebRequest = null;
		protected ApiRequest apiRequest = null;
		protected Object requestSender = null;
		protected RequestCompleted requestCallback = null;


		protected EbayConnector()
		{ }

		protected void SendRequest()
		{
			try
			{
				// set up web request
				httpWebRequest = (HttpWebRequest)WebRequest.Create(new Uri(apiRequest.ApiUrl()));
				// Headers are set before the body because HttpWebRequest does not allow header
				// changes once the request stream has been opened.
				apiRequest.ConfigureURLRequestHeaders(httpWebRequest);
				// set request body with data
				apiRequest.ConfigureURLRequestBody(httpWebRequest);

				// add device header
				apiRequest.SetRequestHeaderValue(httpWebRequest, "X-EBAY3PP-DEVICE-ID", EbaySettings.Instance.UniqueDeviceId);

				// log data
				LoggingManager.Instance.LogApi(LoggingLevel.DebugVerbose, apiRequest, GetHeaders(httpWebRequest));
				// SentTime is stamped after logging, so ElapsedTime measures only the network
				// round trip and body handling.
				apiRequest.SentTime = DateTime.Now;

				// Requests with no body skip BeginGetRequestStream and go straight to the
				// response.
				if (apiRequest.CanWriteData())
				{
					// obtain/write data to the request stream (asynchronously)
					httpWebRequest.BeginGetRequestStream(OnGetRequestStreamCompleted, this);
				}
				else
				{
					// no data being sent in request -
					// send request and obtain response (asynchronously)
					httpWebRequest.BeginGetResponse(OnGetResponseCompleted, this);
				}
			}
			catch (WebException ex)
			{
				OnCompletedWithError(ex);
			}
			catch (Exception ex)
			{
				OnCompletedWithError(ex);
			}
		}

		protected void OnGetRequestStreamCompleted(IAsyncResult result)
		{
			try
			{

				// Disposing the writer closes the request stream, and the request is only complete
				// once that happens. It must be done before BeginGetResponse.
				using (StreamWriter streamWriter = new StreamWriter(httpWebRequest.EndGetRequestStream(result)))
				{
					// write data in body of request
					apiRequest.WriteDataToStream(streamWriter);
				}
				// Both checks come first because LongDebugDescription may be costly to build when
				// the entry would be dropped anyway.
				if (LoggingManager.Instance.IsClassLogged(LoggingSource.Api, apiRequest)
					 && LoggingManager.Instance.IsLevelLogged(LoggingSource.Api, LoggingLevel.Debug))
				{
					LoggingManager.Instance.LogApi(LoggingLevel.Debug, apiRequest, apiRequest.LongDebugDescription());
				}

				// send request and obtain response (asynchronously)
				httpWebRequest.BeginGetResponse(OnGetResponseCompleted, this);
			}
			catch (WebException ex)
			{
				OnCompletedWithError(ex);
			}
			catch (Exception ex)
			{
				OnCompletedWithError(ex);
			}
		}

		protected void OnGetResponseCompleted(IAsyncResult result)
		{
			HttpWebResponse httpResponse = null;
			ApiResponse apiResponse = null;
			Stream responseStream = null;
			try
			{
				// build a response from the ApiRequest and eBay's 
				// response headers, contents
				apiResponse = apiRequest.BuildResponse();
				// Time for roundtrip
				apiResponse.ServerRespondedTime = DateTime.Now;
				// Times are taken before EndGetResponse, so ElapsedTime still holds even when
				// EndGetResponse throws. On that path the error handler builds a new response of
				// its own.
				apiResponse.ElapsedTime = apiResponse.ServerRespondedTime - apiRequest.SentTime;

				// EndGetResponse throws WebException for HTTP error statuses. Those calls go to
				// OnCompletedWithError rather than the normal path below.
				httpResponse = (HttpWebResponse)httpWebRequest.EndGetResponse(result);
				if (httpResponse != null)
				{
					apiResponse.HttpStatusCode = (int)httpResponse.StatusCode;
					apiResponse.ContentLength = httpResponse.ContentLength;
					if (httpResponse.Cookies != null)
					{
						apiResponse.ParseCookies(httpResponse.Cookies);
					}
					if (httpResponse.Headers != null)
					{
						apiResponse.ParseHeaders(httpResponse.Headers);
					}

					LoggingManager.Instance.LogApi(LoggingLevel.DebugVerbose, apiResponse, GetHeaders(httpResponse));

					if (apiResponse.CanReadData())
					{
						// parse any data in the response body
						responseStream = httpResponse.GetResponseStream();
						using (StreamReader streamReader = new StreamReader(responseStream))
						{
							apiResponse.ReadDataFromStream(streamReader, httpResponse.ContentType);
						}

						// Make sure we always have an Ack for all responses the app sees
						// If eBay returns an Ack code, it will be set during ApiResponse
						// ParseDataFromStream, but to simplify overall app handling make
						// sure there is always a valid AppAck value
						if (apiResponse.Ack == null)
							apiResponse.Ack = "Success";
						// The stream is cleared after the reader has disposed it, so nothing here
						// touches it again.
						responseStream = null;
					}
					else // no response data being sent
					{
						// no response data was provided
						// Make sure we always have an Ack for all responses the app sees
						// set an appropriate AppAck value
						apiResponse.Ack = "Success";
					}

					httpResponse.Close();
					httpResponse = null;

					// make callback, if any
					if (requestCallback != null)
					{
						// A failure inside the callback is logged and dropped here. Without this,
						// it would fall through to OnCompletedWithError and the callback would run
						// a second time.
						try
						{
							requestCallback(apiResponse);
						}
						catch (Exception ex)
						{
							LoggingManager.Instance.Log(ex, "Exception occurred in callback, ignoring");
						}
					}

					// Log the API response
					LoggingManager.Instance.LogApiProfiler(LoggingLevel.Info, apiRequest, apiResponse);
				}
			}
			catch (WebException ex)
			{
				OnCompletedWithError(ex);
			}
			catch (Exception ex)
			{
				OnCompletedWithError(ex);
			}
			finally
			{
				if (httpResponse != null)
					httpResponse.Close();
			}
		}

		/// <summary>
		/// Turns any failure into an ApiResponse with one ApiError, so callers always get a
		/// response rather than an exception. With no callback, the failure is only logged.
		/// </summary>
		protected void OnCompletedWithError(Exception e)
		{
			LoggingManager.Instance.Log(e, apiRequest.GetType().ToString());

			if (requestCallback != null)
			{
				try
				{
					// build a response from the ApiRequest
					ApiResponse apiResponse = apiRequest.BuildResponse();
					apiResponse.ServerRespondedTime = DateTime.Now;
					apiResponse.ElapsedTime = apiResponse.ServerRespondedTime - apiRequest.SentTime;

					// package Exception as response "error"
					if (e != null)
					{
						// Only an exact WebException gets the "WebException" Ack. Subclasses of it
						// get "Exception".
						apiResponse.Ack = (e.GetType() == typeof(WebException)
							? "WebException" : "Exception");

						var apiError = new ApiError();
						apiError.Category = "EAE";
						apiError.ErrorCode = EbayErrorCodes.kNone.ToString();
						apiError.Severity = "Error";
						// Message fallback order: the exception's own message, then the inner
						// exception's message, then a fixed text.
						if (!string.IsNullOrEmpty(e.Message))
							apiError.Message = e.Message;
						else if (e.InnerException != null &&
								 !string.IsNullOrEmpty(e.InnerException.Message))
							apiError.Message = e.InnerException.Message;
						else
							apiError.Message = "Internal Error";

						if (apiResponse.ApiErrorList == null)
							apiResponse.ApiErrorList = new List<ApiError>();
						apiResponse.ApiErrorList.Add(apiError);
					}

					// make callback
					requestCallback(apiResponse);
				}
				catch (Exception ex)
				{
					// A failure while reporting the error is only logged, so this method never
					// throws back into the async callback chain.
					LoggingManager.Instance.Log(ex, "Exception occurred in OnCompletedWithError");
				}
			}
		}

		/// <summary>
		/// SendRequest using a Task in a separate thread, which will
		/// call back with the response on that thread.
		/// </summary>
		protected static void SendRequest(ApiRequest request, RequestCompleted callback, Object sender)
		{
			// A null request or one with no URL returns without a callback, so the caller is never
			// notified. Only the missing-URL case is logged.
			if ((request == null) || string.IsNullOrEmpty(request.ApiUrl()))
			{
				if (request != null && string.IsNullOrEmpty(request.ApiUrl()))
				{
					LoggingManager.Instance.LogApi(LoggingLevel.Error, null,
					   string.Format("Request type {0} has no ApiUrl", request.GetType()));
				}
				return;
			}
			// The connector is built inside the task, so each call runs on a worker thread with
			// its own state, and the callback fires on that thread.
			Task.Run(() =>
			   {
				   EbayConnector connector = new EbayConnector()
					 {
						 apiRequest = request,
						 requestSender = sender,
						 requestCallback = callback
					 };
				   connector.SendRequest();
			   });
		}

		public static void SendRequestOnThread(ApiRequest request, RequestCompleted callback, Object sender)
		{
			SendRequest(request, callback, sender);
		}

		private string GetHeaders(HttpWebRequest urlRequest)
		{
			if (urlRequest != null && urlRequest.Headers != null)
			{
				string[] keyArray = urlRequest.Headers.AllKeys;

				if (keyArray != null)
				{
					var sb = new StringBuilder();
					sb.AppendLine("RequestHeaders:");
					foreach (string key in keyArray)
					{
						// Key matching is case-sensitive. Any key containing SECURITY or IAF-TOKEN
						// has its value masked, so app names and tokens never reach the log.
						if (key.Contains("SECURITY"))
						{
							sb.AppendLine(string.Format("{0}: {1}", key, "xxxHiddenxxx"));
						}
						else if (key.Contains("IAF-TOKEN"))
						{
							sb.AppendLine(string.Format("{0}: {1}", key, "xxxHiddenxxx"));
						}
						else
						{
							sb.AppendLine(string.Format("{0}: {1}", key, urlRequest.Headers[key]));
						}

					}
					return sb.ToString();
				}
			}
			// Returns null when there are no headers to list.
			return null;
		}

		private string GetHeaders(HttpWebResponse urlResponse)
		{
			if (urlResponse != null && urlResponse.Headers != null)
			{
				string[] keyArray = urlResponse.Headers.AllKeys;

				if (keyArray != null)
				{
					var sb = new StringBuilder();
					sb.AppendLine("ResponseHeaders:");
					foreach (string key in keyArray)
					{
						if (key.Contains("SECURITY"))
						{
							sb.AppendLine(string.Format("{0}: {1}", key, "xxxHiddenxxx"));
						}
						else if (key.Contains("IAF-TOKEN"))
						{
							sb.AppendLine(string.Format("{0}: {1}", key, "xxxHiddenxxx"));
						}
						else
						{
							sb.AppendLine(string.Format("{0}: {1}", key, urlResponse.Headers[key]));
						}
					}
					return sb.ToString();
				}
			}
			return null;
		}
	}
}
