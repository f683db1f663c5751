/*
 * Base response for the user authentication service, using the same namespace as the request side.
 * ProcessErrorNode maps one error element's lowercase child fields onto an ApiError and collects
 * its non-empty parameter elements as (ParamID, value) pairs. ErrorCodeDescription routes code
 * lookups through the shared overload with the "UA" prefix.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.UserAuthentication
{
    public class EbayUserAuthenticationResponse : EbaySoaResponse
    {
        public EbayUserAuthenticationResponse() : base("http://www.ebay.com/marketplace/security/v1/services")
        {
        }

        internal override ApiError ProcessErrorNode(XElement node)
        {
            var error = new ApiError();

            error.Message = node.GetChildString(serviceNS, "message");
            error.ErrorCode = node.GetChildString(serviceNS, "errorId");
            error.Domain = node.GetChildString(serviceNS, "domain");
            error.Subdomain = node.GetChildString(serviceNS, "subdomain");
            error.Severity = node.GetChildString(serviceNS, "severity");
            error.Category = node.GetChildString(serviceNS, "category");

            // Get the parameters section if set
            var parameterNodes = node.Elements(serviceNS + "parameter");
            if (parameterNodes != null)
            {
                foreach (var parameterNode in parameterNodes)
                {
                    if (!string.IsNullOrEmpty(parameterNode.Value))
                    {
                        // ParametersList is created lazily, so it stays null when no parameter has
                        // text, and callers must test it for null before iterating.
                        if (error.ParametersList == null)
                        {
                            error.ParametersList = new List<Tuple<string, string>>();
                        }
                        // Each parameter that has text must carry a ParamID attribute, because the
                        // attribute's Value is read without a check.
                        string paramId = parameterNode.Attribute("ParamID").Value;
                        string paramValue = parameterNode.Value;
                        error.ParametersList.Add(new Tuple<string, string>(paramId,paramValue));
                    }
                }
            }

            return error;
        }

        public override string ErrorCodeDescription()
        {
            return ErrorCodeDescription("UA");
        }
    }
}
