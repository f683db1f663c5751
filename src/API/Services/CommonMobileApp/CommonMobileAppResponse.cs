/*
 * Base for common mobile service replies, sharing the request's namespace. After the base setup it
 * runs the subclass's ProcessResponse only when IsContentReady reports true. It tags error codes
 * with the CMA prefix and parses error nodes with the first flavor.
 */
#region

using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Logging;

#endregion

namespace eBay.Common.eBay.API.Services.CommonMobileApp
{
    public class CommonMobileAppResponse : EbayResponse
    {
        public CommonMobileAppResponse()
            : base("http://www.ebay.com/marketplace/mobileor/v1/commonservices")
        {
        }

        public override string ErrorCodeDescription()
        {
            return base.ErrorCodeDescription("CMA");
        }

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            if (IsContentReady())
            {
                ProcessResponse();
            }
        }

        internal override ApiError ProcessErrorNode(XElement node)
        {
            return this.ProcessErrorNode_Flavor1(node);
        }
    }
}
