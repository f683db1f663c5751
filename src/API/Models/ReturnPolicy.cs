using System;

namespace eBay.Common.eBay.API.Models
{
    /// <summary>
    /// A plain data holder with string tokens as received. Only ReturnsAcceptedToken is
    /// interpreted.
    /// </summary>
    public class ReturnPolicy
    {
        public string Refund { set; get; }

        public string ReturnsAcceptedToken { set; get; }
        
        /// <summary>
        /// Returns if the item on this listings returns are accepted.
        /// </summary>
        public bool ReturnsAccepted
        {
            // Any non-empty token except "ReturnsNotAccepted" (case-insensitive) counts as
            // accepted, so unknown tokens read as true.
            get
            {
                if(string.IsNullOrEmpty(this.ReturnsAcceptedToken))
                    return false;

                if (string.Equals(ReturnsAcceptedToken, "ReturnsNotAccepted", StringComparison.CurrentCultureIgnoreCase))
                    return false;

                return true;
            }
        }

        public string ReturnsWithin { set; get; }

        public string ShippingCostPaidBy { set; get; }

        /// <summary>
        /// A description of the return policy.
        /// </summary>
        public string Description { set; get; }

    }
}
