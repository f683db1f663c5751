#region

using eBay.Common.eBay.API.Support;

#endregion

namespace eBay.Common.eBay.API.Services.Cart
{
    /// <summary>
    /// Holds no data; it exists so the request has a response type to create.
    /// </summary>
    internal class UpdateCartResponse
    {
        public UpdateCartResponse()
        {
        }
    }
}
