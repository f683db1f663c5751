/*
 * Describes one shipping option for a cart line item; only ShippingServiceName and
 * ShippingServiceCost raise change notifications.
 */
using eBay.Common.Shared.Models;

namespace eBay.Common.eBay.API.Models.Cart
{
        public class ShippingService : BindableBase
        {

                private string _shippingServiceName;
                public string ShippingServiceIdentifier { get; set; }

                public string ShippingServiceName
                {
                        get { return _shippingServiceName; }
                        set
                        {
                                SetProperty(ref _shippingServiceName, value, "ShippingServiceName");
                        }
                }

                public string ShippingServiceToken { get; set; }
                public string ShippingServiceCategory { get; set; }

                private AmountType _shippingServiceCost;
                public AmountType ShippingServiceCost
                {
                        get { return _shippingServiceCost; }
                        set
                        {
                                // SetProperty compares with object.Equals, which uses
                                // AmountType.Equals, so assigning a new AmountType with the same
                                // Value and CurrencyID raises no notification. Changing Value on
                                // the existing instance raises none either.
                                SetProperty(ref _shippingServiceCost, value, "ShippingServiceCost");
                        }
                }

                public string DeliveryDateMin { get; set; }
                public string DeliveryDateMax { get; set; }
        }
}
