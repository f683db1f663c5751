using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using eBay.Common.Shared.Logging;
using eBay.Common.eBay.API.Models;
using System.Net;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Base
{
	/// <summary>
	/// SOA responses: a SOAP 1.2 envelope or a bare service node, with errors under errorMessage.
	/// </summary>
	public class EbaySoaResponse : XmlApiResponse
    {
		public EbaySoaResponse(XNamespace serviceNamespace)
			: base(serviceNamespace) {
		}

		internal override bool HttpStatusCodeValidForParse() {
			// SOA Requests / Response return an "Internal Server Error" http status 
			// code (500) when errors occur.  Because these are actual XML responses
			// we do need to parse content.
			if (base.HttpStatusCodeValidForParse() == true) {
				return true;
			}

			// The service reports errors as XML with a 500 status, so that body is still parsed.
			if (HttpStatusCode == 500) {
				return true;
			}

			return false;
		}

		public override String ErrorCodeDescription() {
			return ErrorCodeDescription("SOA");
		}

		/// <summary>
		/// SOA response data comes in two formats.
		/// 
		/// First format is a Non-SOAP Enveloped response, with all newlines within the strings already escaped.  Response is just the service node.
		/// 
		/// Second format is the SOAP enveloped response, with all newlines within the envelope as raw text.  Response is a Body node 
		/// </summary>
		internal override void SetupFromResponse() {
			base.SetupFromResponse();

			contentNode = null;

			var soapContainerNS = (XNamespace)"http://www.w3.org/2003/05/soap-envelope";
			var envelopeName = "{" + soapContainerNS + "}" + "Envelope";
			// Inside an envelope, the first child of Body is the content. A missing Body or an
			// empty Body throws.
			if (xmlResponse.Name == envelopeName) {
				var soapBody = xmlResponse.Element("{" + soapContainerNS + "}" + "Body");
				contentNode = soapBody.Elements().First();
			} else {
				contentNode = xmlResponse;
			}

			// Get errors from Node Structure
			GetErrorsFromResponse(contentNode);
		}

		protected void GetErrorsFromResponse(XElement rootNode) {
			this.Ack = rootNode.GetChildString(serviceNS, "ack", null);

			XElement errorsNode = null;
			// The content may be an errorMessage node itself, a Fault holding a detail (or Detail)
			// node, or a service node that contains errorMessage.
			if (rootNode.Name.LocalName == "errorMessage") {
				errorsNode = rootNode;
			}
			else if (rootNode.Name.LocalName == "Fault") {
				XElement errorDetailNode = rootNode.Element(serviceNS + "detail");
				if (errorDetailNode == null) {
					errorDetailNode = rootNode.Element(rootNode.Name.Namespace + "Detail");
				}
				if (errorDetailNode != null) {
					errorsNode = errorDetailNode.Element(serviceNS + "errorMessage");
				}
			}
			else {
				errorsNode = rootNode.Element(serviceNS + "errorMessage");
			}

			if (errorsNode != null) {
				// When errorMessage holds only text, a single raw error is recorded and this
				// replaces any existing list.
				if (errorsNode.HasElements == false) {
					// Means the error message contained the exception as a content item versus inside of another error structure.  (usually contains raw text)
					ApiError apiError = new ApiError();
					apiError.Category = "RawAPIError";
					apiError.ErrorCode = EbayErrorCodes.kNone.ToString();
					apiError.Severity = "Error";
					apiError.Message = errorsNode.Value;

					// Track our error for later processing
					this.ApiErrorList = new List<ApiError>();
					this.ApiErrorList.Add(apiError);
				} else {
					IEnumerable<XElement> errorNodes = errorsNode.Elements(serviceNS + "error");
					if (errorNodes != null) {
						foreach (XElement errorNode in errorNodes) {
							// The base ProcessErrorNode returns null, so with no override every
							// structured error is dropped.
							ApiError apiError = ProcessErrorNode(errorNode);

							// Graceful processing of errors
							if (apiError != null) {
								PostProcessApiError(apiError);

								// Track our error for later processing
								if (this.ApiErrorList == null) {
									this.ApiErrorList = new List<ApiError>();
								}
								this.ApiErrorList.Add(apiError);
							}
						}
					}
				}
			}
		}
    }
}
