/*
 * Builds the request side of the Finding service. The constructor fixes the SOAP 1.2 headers, the
 * service name and the version, and subclasses supply the operation. AddParameters fills a request
 * element in a set order: first the optional outputSelector entries, filtered by
 * ValidateOutputSelector for the current site, then the search parameters from XmlBuilder.
 */
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Finding;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Finding
{
	public class EbayFindingRequest : EbaySoaRequest
	{
		/////
		// OUTPUT SELECTOR PROPERTIES
		public bool IncludeCategoryHistogram { get; set; }
		public bool IncludeConditionHistogram { get; set; }
		public bool IncludeUnitPriceInfo { get; set; }

		public EbayFindingRequest ()
			: base(XNamespace.Get("http://www.ebay.com/marketplace/search/v1/services"))
		{
			// Primary (non-optional) header values
			soaMessageProtocol = "SOAP12"; //always use SOAP protocol 1.2 
			soaServiceName = "FindingService"; //this should never change

			// Optional header values
			soaAppIDHeaderName = "X-EBAY-SOA-SECURITY-APPNAME";
			soaResponseDataFormat = "XML"; //Accepted format is XML, SOAP, or NV

			// The version is read once, here, so a later change to the setting does not reach a
			// request that already exists.
			soaApiVersion = EbaySettings.Instance.FindingServiceVersion;
			// Unit price info is on by default, so its outputSelector is sent unless a caller
			// clears this flag.
			IncludeUnitPriceInfo = true;

		}

		internal override string ApiUrl()
		{
			return EbaySettings.Instance.FindingServiceUrl;
		}

        /// <summary>
        /// This rejects only the ConditionHistogram flag, and only on the IN, Motors, MY and PH
        /// sites. Every other selector, or combination of selectors, returns true.
        /// </summary>
        public bool ValidateOutputSelector(FindingOutputSelectors os)
        {
			if((os & FindingOutputSelectors.ConditionHistogram) == FindingOutputSelectors.ConditionHistogram)
			{
				switch(EbaySettings.Instance.CurrentSiteId)
				{
					case EbaySiteId.IN:
					case EbaySiteId.Motors:
					case EbaySiteId.MY:
					case EbaySiteId.PH:
						return false;
					default:
						break;
				}
			}

            return true;
        }

		protected void AddParameters(XElement requestNode, FindingParameters parameters)
		{
	
			// If either argument is null, nothing is appended: no selectors and no parameters.
			if (requestNode == null || parameters == null)
			{
				return;
			}

			
			string ns = _serviceNS.ToString();
	
		
			// The selectors go in before the parameters, so the outputSelector elements come first
			// in the request element.
			if(IncludeCategoryHistogram && ValidateOutputSelector(FindingOutputSelectors.CategoryHistogram))
				requestNode.Add(this.CreateNode("outputSelector", "CategoryHistogram"));

			if(IncludeConditionHistogram && ValidateOutputSelector(FindingOutputSelectors.ConditionHistogram))
				requestNode.Add(this.CreateNode("outputSelector", "ConditionHistogram"));

			if(IncludeUnitPriceInfo)
				requestNode.Add(this.CreateNode("outputSelector", "UnitPriceInfo"));

			XmlBuilder.FromFindingParameters(ns, requestNode, parameters);
		}
	}
}
