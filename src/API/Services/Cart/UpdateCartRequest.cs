/*
 * Builds the SOAP body for the cart update call. The constructor fixes the operation name and the
 * response type. BuildRequest runs the base setup first, then writes an updateCartRequest element
 * in the service namespace holding the chosen shipping services and the cart identifier, and
 * appends that element to the SOAP body.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using eBay.Common.eBay.API.Models.Cart;

namespace eBay.Common.eBay.API.Services.Cart
{
    /// <summary>
    /// SOAP request for the updateCart operation; the response carries the updated cart.
    /// </summary>
    public class UpdateCartRequest : EBayCartRequest
    {
        /// <summary>
        /// Null leaves out the shippingService wrapper entirely; an empty list still writes an
        /// empty wrapper.
        /// </summary>
        public List<ShippingService> ShippingService;
        public string CartIdentifier;

        public UpdateCartRequest()
        {
            soaOperationName = "updateCart";
            ResponseClass = typeof(UpdateCartResponse);
        }

        internal override void BuildRequest()
        {
            base.BuildRequest();

            string nameSpace = this._serviceNS.ToString();

            // The element name is derived from the operation name, so changing soaOperationName
            // also renames this element.
            XElement requestElem = new XElement(XName.Get(soaOperationName + "Request", nameSpace));

            // <shippingService/>
            if (ShippingService != null)
            {
                var shippingServiceElem = new XElement(XName.Get("shippingService", nameSpace));
                requestElem.Add(shippingServiceElem);

                foreach (var service in ShippingService)
                {
                    var itemShippingServiceElem = new XElement(XName.Get(CartConstants.kItemShippingService, nameSpace));
                    shippingServiceElem.Add(itemShippingServiceElem);

                    // Each entry carries only its service identifier.
                    itemShippingServiceElem.Add(SimpleValueToNode<string>(CartConstants.kShippingServiceIdentifier, service.ShippingServiceIdentifier));
                }
            }

            // <cartIdentifier/>
            if (CartIdentifier != null)
            {
                requestElem.Add(SimpleValueToNode<string>(CartConstants.kCartIdentifier, CartIdentifier));
            }
            _soapBodyNode.Add(requestElem);
        }
    }
}
