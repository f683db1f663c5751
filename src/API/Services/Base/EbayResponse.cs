/*
 * Base for eBay XML responses whose content node carries top-level Ack, Timestamp and Errors
 * elements. After the base content setup, each Errors element goes through the subclass's
 * ProcessErrorNode, then PostProcessApiError, and is then kept in ApiErrorList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using eBay.Common.Shared.Logging;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Base
{
	public abstract class EbayResponse : XmlApiResponse
    {
        public EbayResponse(XNamespace serviceNamespace)
			: base(serviceNamespace) {
		}

		/// <summary>
		/// A Warning ack also counts as success here, so IsContentReady holds for Warning
		/// responses.
		/// </summary>
		public override Boolean Success() {
			return base.Success() || base.Warning();
		}

		internal override void SetupFromResponse() {
			base.SetupFromResponse();

			// Get errors from Node Structure
			GetErrorsFromResponse(contentNode);
		}

		protected void GetErrorsFromResponse(XElement rootNode) {
			// Get our core information
			//
			this.Ack = rootNode.GetChildString(serviceNS, "Ack", null);
			this.Timestamp = rootNode.GetChildDateTime(serviceNS, "Timestamp");
			
			// Element names are capitalized ("Ack", "Errors"), unlike the lowercase SOA format.
			IEnumerable<XElement> errorNodes = rootNode.Elements(serviceNS + "Errors");
			if (errorNodes != null) {
				foreach (XElement errorNode in errorNodes) {
					// The default ProcessErrorNode returns null, so errors are dropped unless a
					// subclass overrides it.
					ApiError apiError = ProcessErrorNode(errorNode);

					// Graceful processing of errors
					if (apiError != null) {
						PostProcessApiError(apiError);

						// Track our error for later processing
						if (this.ApiErrorList == null) {
							// The list is created lazily and stays null when no error is kept.
							this.ApiErrorList = new List<ApiError>();
						}
						this.ApiErrorList.Add(apiError);
					}
				}
			}
		}

		internal virtual void ProcessResponse() {
			// Do nothing
		}
	}
}
