/*
 * Carries a payment method name in a public field and has no behavior.
 */
namespace eBay.Common.eBay.API.Models.Cart
{
        public class PaymentMethod
        {
                public string PaymentMethodName;
        }
}
