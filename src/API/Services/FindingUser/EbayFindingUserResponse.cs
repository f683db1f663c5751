#region Using Directives

using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Services.Finding;
using eBay.Common.eBay.API.Support;

#endregion

namespace eBay.Common.eBay.API.Services.FindingUser
{
    /// <summary>
    /// Base class for eBay Finding (UserSettings) ApiResponse
    /// </summary>
    public class EbayFindingUserResponse : EbayFindingResponse
    {

        /// <remarks>
        /// This code duplicated from EbayFindingResponse
        /// <see cref="EbayFindingResponse"/>
        /// </remarks>
        public override string ErrorCodeDescription()
        {
            // Same as the base class but with an "Fs" prefix, so codes from this service can be
            // told apart from Finding codes. For example, 12 gives "Fs12".
            if (FindingErrorCode != 0)
            {
                return string.Format("Fs{0}", FindingErrorCode);
            }

            return ErrorCodeDescription("Fs");
        }

    }
}
