/*
 * Parses the cart update reply. After the base setup it finds cartResponse under the content node.
 * On success or warning it builds Cart from the cart child; otherwise it fills OperationErrors
 * from the operation errors node when present, and Cart stays null.
 */
using System.Xml.Linq;
using eBay.Common.eBay.API.Models.Cart;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Cart
{
    /// <summary>
    /// The updated cart of an updateCart reply.
    /// </summary>
    public class UpdateCartResponse : EbayCartResponse
    {
        public ShoppingCart Cart;

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            XElement cartResponseNode = contentNode.Element(serviceNS + "cartResponse");
            if (IsSuccessOrWarning())
            {
                Cart = CartFromNode(cartResponseNode.Element(serviceNS + CartConstants.kCart));
            }
            else
            {
                XElement operationErrors = cartResponseNode.Element(serviceNS + CartConstants.kOperationErrors);
                // A failure reply without this node leaves OperationErrors untouched.
                if (operationErrors != null)
                {
                    OperationErrors = EbayCartResponse.OperationErrorsFromNode(operationErrors, serviceNS.ToString());
                }
            }
        }
    }
}
