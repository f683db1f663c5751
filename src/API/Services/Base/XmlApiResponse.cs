using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using eBay.Common.Shared.Logging;
using eBay.Common.eBay.API.Models;
using System.Net;
using eBay.Common.eBay.API.Support;
using System.IO;

namespace eBay.Common.eBay.API.Services.Base
{
	/// <summary>
	/// Parses text/xml and SOAP bodies into xmlResponse; subclasses then locate contentNode and the
	/// errors inside it.
	/// </summary>
	public abstract class XmlApiResponse : ApiResponse
    {
		protected XNamespace serviceNS;
		
		protected XElement xmlResponse;
		protected XElement contentNode;

		public XmlApiResponse(XNamespace serviceNamespace) {
			serviceNS = serviceNamespace;
		}

		/// <summary>
		/// Default implementation simply points us at our response content node
		/// </summary>
		internal virtual void SetupFromResponse() {
			contentNode = xmlResponse;
		}

		/// <summary>
		/// Checks if the content node has been read and also that the response was a successful response.
		/// </summary>
		public bool IsContentReady() {
			// Needs both a parsed content node and a Success ack; a Warning ack does not count
			// here unless Success is overridden.
			return ((contentNode != null) && (Success() == true));
		}

		internal virtual ApiError ProcessErrorNode(XElement inErrorNode) {
			return null;
		}

		/// <summary>
		/// Processes an Error node following the /Errors/parameter[ParamID=0] style  (FindingServices)
		/// </summary>
		internal ApiError ProcessErrorNode_Flavor1(XElement inErrorNode) {
			ApiError apiError = new ApiError();
			apiError.Message = inErrorNode.GetChildString(serviceNS, "message", null);
			apiError.ErrorCode = inErrorNode.GetChildString(serviceNS, "errorId", null);
			apiError.Domain = inErrorNode.GetChildString(serviceNS, "domain", null);
			apiError.Subdomain = inErrorNode.GetChildString(serviceNS, "subdomain", null);
			apiError.Severity = inErrorNode.GetChildString(serviceNS, "severity", null);
			apiError.Category = inErrorNode.GetChildString(serviceNS, "category", null);

			// Paramater Lists are oddly structured inside our Errors Node
			IEnumerable<XElement> parameterNodes = inErrorNode.Elements(serviceNS + "parameter");
			if (parameterNodes != null) {
				foreach (XElement parameterNode in parameterNodes) {
					if (!String.IsNullOrEmpty(parameterNode.Value)) {
						// The list stays null when no parameter has a value, so callers have to
						// check for null.
						if (apiError.ParametersList == null) {
							apiError.ParametersList = new List<Tuple<String, String>>();
						}

						String key = "_notspecified_";
						if (parameterNode.HasAttributes) {
							// Attributes other than ParamID leave the key unspecified.
							key = (string)parameterNode.Attribute("ParamID") ?? key;
						}

						String value = parameterNode.Value;
						apiError.ParametersList.Add(new Tuple<string, string>(key, value));
					}
				}
			}
		
			return apiError;
		}

		/// <summary>
		/// Processes an Error node following the /Errors/parameters[name=""] style (Active/Sold, Item, Search)
		/// </summary>
		internal ApiError ProcessErrorNode_Flavor2(XElement inErrorNode) {
			ApiError apiError = new ApiError();
			apiError.Category = inErrorNode.GetChildString(serviceNS, "ErrorClassification", null);

			// Maps the two long classification names to short ones; any other value is kept as it
			// arrived.
			switch (apiError.Category)
			{
				case "RequestError":
					apiError.Category = "Request";
					break;

				case "SystemError":
					apiError.Category = "System";
					break;
			}

			apiError.Severity = inErrorNode.GetChildString(serviceNS, "SeverityCode", null);
			apiError.ErrorCode = inErrorNode.GetChildString(serviceNS, "ErrorCode", null);
			apiError.Message = inErrorNode.GetChildString(serviceNS, "LongMessage", null);

			// Paramater Lists are oddly structured inside our Errors Node
			IEnumerable<XElement> parameterNodes = inErrorNode.Elements(serviceNS + "ErrorParameters");
			if( parameterNodes != null ) {
				foreach( XElement parameterNode in parameterNodes ) {
					if (!String.IsNullOrEmpty(parameterNode.Value)) {
						if (apiError.ParametersList == null) {
							apiError.ParametersList = new List<Tuple<string, string>>();
						}

						// A missing ParamID attribute gives a null key, not an exception.
						String key = (String)parameterNode.Attribute("ParamID");
						String value = parameterNode.Value;
						apiError.ParametersList.Add(new Tuple<string, string>(key, value));
					}
				}
			}

			return apiError;
		}

		internal override void ParseCookies(CookieCollection cookies) {
			// not implemented by default
		}

		internal override void ParseHeaders(WebHeaderCollection headers) {
			// not implemented by default
		}

		internal override bool CanReadData() {
			return true;
		}

		internal override void ReadDataFromStream(StreamReader streamReader, string contentType) {
			// Other content types are skipped entirely, which leaves xmlResponse and contentNode
			// null.
			if (contentType.StartsWith("text/xml") || contentType.StartsWith("application/soap")) {

				try {
					// Try using straight XElement Stream Reading
					xmlResponse = XElement.Load(streamReader);
					// A negative ContentLength means no length was known; the serialized text
					// length is used instead.
					if (ContentLength < 0) {
						ContentLength = xmlResponse.ToString().Length;
					}
				} catch {
					// That didn't work, so
					//
					// Reset stream and try to sanitize
					streamReader.BaseStream.Seek(0, SeekOrigin.Begin);
					xmlResponse = XElement.Load(new XmlSanitizingStream(streamReader.BaseStream));
				}

				// Setup our content node and children
				SetupFromResponse();

				if ((xmlResponse != null) && LoggingManager.Instance.IsClassLogged(LoggingSource.Api, this) && LoggingManager.Instance.IsLevelLogged(LoggingSource.Api, LoggingLevel.Debug)) {
					LoggingManager.Instance.LogApi(LoggingLevel.Debug, this, LongDebugDescription());
				}

			}
		}

		public override string LongDebugDescription() {
			StringBuilder sb = new StringBuilder();
			sb.Append(ShortDebugDescription());

			if (xmlResponse != null) {
				sb = sb.Append(xmlResponse.ToString());
			} else {
				sb = sb.Append(base.ToString());
			}

			return sb.ToString();
		}
	}
}
