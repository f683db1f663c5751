/*
 * Parses a GeteBayDetails reply into a map from shipping service code to description.
 * SetupFromResponse checks the DetailName of the originating request and parses only
 * ShippingServiceDetails replies, so any other detail name leaves the dictionary null. Each
 * ShippingServiceDetails element directly under the content node adds one entry.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;

using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetEbayDetailsResponse : EbayTradingResponse
    {
        #region Fields
        public Dictionary<string, string> ShippingServiceDictionary { get; set; }
        #endregion

        #region Response Methods

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            if (IsContentReady())
            {
                GetEbayDetailsRequest req = Request as GetEbayDetailsRequest;

                // The match is exact and case-sensitive, so "shippingservicedetails" would not be
                // parsed.
                if (req.DetailName == "ShippingServiceDetails")
                {
                    ProcessResponse_ShippingServiceDetails();
                }
            }
        }

        internal void ProcessResponse_ShippingServiceDetails()
        {
            IEnumerable<XElement> elements = contentNode.Elements(serviceNS + "ShippingServiceDetails");
            foreach (XElement element in elements)
            {
                // The dictionary is created on the first matching element, so a reply with none
                // leaves it null rather than empty.
                if (ShippingServiceDictionary == null)
                {
                    ShippingServiceDictionary = new Dictionary<string, string>();
                }
                string serviceKey = element.GetChildString(serviceNS + "ShippingService");
                string serviceDescription = element.GetChildString(serviceNS + "Description");

                // Dictionary.Add throws on a repeated or null key. The empty catch skips that
                // element, so for a repeated code the first description is kept.
                try
                {
                    ShippingServiceDictionary.Add(serviceKey, serviceDescription);
                }
                catch (Exception)
                {                 
                }
            }
        }
        #endregion Response Methods
    }
}
