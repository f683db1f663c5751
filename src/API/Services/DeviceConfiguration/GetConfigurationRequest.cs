/*
 * Builds the SOAP 1.2 getConfiguration call of the device configuration service. The constructor
 * fixes the protocol, service and operation names. BuildRequest runs the base setup, then writes
 * the application name and version, an empty current configuration version and the current site id
 * into a getConfigurationRequest element, which it adds to the SOAP body.
 */
using System;
using System.Xml.Linq;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.DeviceConfiguration
{
    public class GetConfigurationRequest : EbaySoaRequest
    {
        public String ApplicationName { get; set; }
        public String ApplicationVersion { get; set; }

        public GetConfigurationRequest()
            : base("http://www.ebay.com/marketplace/mobile/v1/services")
        {
            soaMessageProtocol = "SOAP12";
            soaServiceName = "DeviceConfigurationService";
            soaOperationName = "getConfiguration";
            ResponseClass = typeof (GetConfigurationResponse);
        }

        internal override string ApiUrl()
        {
            return EbaySettings.Instance.DeviceConfigurationUrl;
        }

        internal override void BuildRequest()
        {
            base.BuildRequest();

            var nameSpace = _serviceNS.ToString();
         	var mainElem = new XElement(XName.Get("getConfigurationRequest", nameSpace));
		 	XElement tmpElem;
            // A null name or version yields an empty element rather than a missing one.
            tmpElem = new XElement(XName.Get("applicationName", nameSpace), ApplicationName);
		 	mainElem.Add(tmpElem);
		 	tmpElem = new XElement(XName.Get("applicationVersion", nameSpace), ApplicationVersion);
		 	mainElem.Add(tmpElem);
		 	tmpElem = new XElement(XName.Get("currentConfigurationVersion", nameSpace), "");
		 	mainElem.Add(tmpElem);
		 	// The site id is written as its integer value.
		 	String siteIdStr = String.Format("{0}", (int)EbaySettings.Instance.CurrentSiteId);
		 	tmpElem = new XElement(XName.Get("siteId", nameSpace), siteIdStr);
		 	mainElem.Add(tmpElem);
		 	_soapBodyNode.Add(mainElem);
         
        }
    }
}
