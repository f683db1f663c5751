/*
 * Tests cart checkout and per-device push notification settings by sending requests through
 * TestHost as the signed-in alice. The cart test follows one cart from creation through shipping
 * address, shipping service choice and payment, and checks the totals at each step. Payment
 * success is controlled by the marketplace's PaymentsAuthorized flag, which the test sets and then
 * always resets. The notification test activates a device, stores preferences, reads them back and
 * deactivates the device.
 */
using System.Collections.Generic;
using System.Linq;
using eBay.Common.eBay.API.Models.Cart;
using eBay.Common.eBay.API.Models.MobileDeviceNotification;
using eBay.Common.eBay.API.Services.AddressBook;
using eBay.Common.eBay.API.Services.Cart;
using eBay.Common.eBay.API.Services.MobileDeviceNotification;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Jobs 17 and 18: cart checkout; push notification settings.</summary>
    [Collection("BackEnd")]
    public class CheckoutAndNotificationTests
    {
        public CheckoutAndNotificationTests()
        {
            TestHost.Start();
            TestHost.SignIn("alice", "alice-pass");
        }

        [Fact]
        public void ACartIsPricedShippedToAnAddressAndPaid()
        {
            // The arguments are a cart for one unit of item 110004.
            var created = TestHost.Send<CreateCartResponse>(new CreateCartRequest("Item", "110004", null, 1));
            Assert.True(created.Success());
            var line = created.Cart.Group.LineItem.Single();
            Assert.Equal("Vintage Camera Canon AE-1", line.Title);
            Assert.Equal(2, line.AvailableShippingService.Count);
            // Before an address is set, the total is 95.00 and includes no tax.
            Assert.Equal(95.00, created.Cart.TotalSummary.Total.Value);

            var home = TestHost.Send<GetAddressesResponse>(new GetAddressesRequest()).UserAdresses.First(a => a.AddressStatus == "DEFAULT");
            var addressed = TestHost.Send<SetShippingAddressResponse>(new SetShippingAddressRequest(created.Cart.CartIdentifier, home));
            Assert.Equal("San Jose", addressed.Cart.Address.City);
            Assert.Equal("Apt 4", addressed.Cart.Address.Street2);
            // Setting the address adds tax: 95.00 plus 6.60 tax gives the 101.60 total.
            Assert.Equal(6.60, addressed.Cart.TotalSummary.TaxSubtotal.Value);
            Assert.Equal(101.60, addressed.Cart.TotalSummary.Total.Value);

            // The "Expedited" category is one of the two shipping services offered on the line
            // item.
            var express = addressed.Cart.Group.LineItem.Single().AvailableShippingService.First(s => s.ShippingServiceCategory == "Expedited");
            var updated = TestHost.Send<UpdateCartResponse>(new UpdateCartRequest
            {
                CartIdentifier = created.Cart.CartIdentifier, ShippingService = new List<ShippingService> { express }
            });
            Assert.Equal(express.ShippingServiceIdentifier, updated.Cart.Group.LineItem.Single().SelectedShippingService.ShippingServiceIdentifier);
            // Choosing expedited shipping raises the total from 101.60 to 111.60, which is 10.00
            // more than the default choice.
            Assert.Equal(111.60, updated.Cart.TotalSummary.Total.Value);

            var payment = new InitPaymentRequest { CartIdentifier = created.Cart.CartIdentifier, BillingAddress = home, ReturnURL = "app://paid", PaymentMethod = "PayPal" };
            var unpaid = TestHost.Send<InitPaymentResponse>(payment);
            // PaymentsAuthorized is false here, so payment fails with a single operation error
            // instead of a token.
            Assert.False(unpaid.Success());
            Assert.Equal("The payment was not authorized.", unpaid.OperationErrors.Single().Message);
            TestHost.Marketplace.State.PaymentsAuthorized = true;
            // The finally block resets the flag so that later tests again see payments refused.
            try
            {
                // A fresh request is built with the same values as the refused one.
                var paid = TestHost.Send<InitPaymentResponse>(new InitPaymentRequest { CartIdentifier = created.Cart.CartIdentifier, BillingAddress = home, ReturnURL = "app://paid", PaymentMethod = "PayPal" });
                Assert.Equal("app://paid", paid.ReturnURL);
                Assert.NotNull(paid.PaymentToken);
            }
            finally
            {
                TestHost.Marketplace.State.PaymentsAuthorized = false;
            }
        }

        [Fact]
        public void AnUnknownItemGivesTheCartsOperationErrors()
        {
            var created = TestHost.Send<CreateCartResponse>(new CreateCartRequest("Item", "999", null, 1));
            Assert.False(created.Success());
            // An unknown item id fails cart creation with exactly one operation error, code 1001.
            Assert.Equal("1001", created.OperationErrors.Single().ErrorCode);
        }

        [Fact]
        public void NotificationSettingsAreStoredPerDevice()
        {
            var prefs = new NotificationPrefs { OutBid = true, WatchItem = true, WatchItemTimeLeft = 60, ItemWon = true };
            // The user must be activated on the device before subscriptions are set for it.
            Assert.True(TestHost.Send<ActivateUserOnDeviceResponse>(new ActivateUserOnDeviceRequest { UserId = "alice", DeviceToken = "dev-1", ClientId = "c" }).Success());
            Assert.True(TestHost.Send<SetDeviceNotificationSubscriptionsResponse>(new SetDeviceNotificationSubscriptionsRequest
            {
                UserId = "alice", DeviceToken = "dev-1", ClientId = "c", NotificationPrefs = prefs
            }).Success());

            var got = TestHost.Send<GetDeviceNotificationSubscriptionsResponse>(new GetDeviceNotificationSubscriptionsRequest { UserId = "alice", DeviceToken = "dev-1", ClientId = "c" });
            Assert.True(got.ACTIVE);
            // The preferences read back are compared with the ones stored for this user, device
            // token and client id.
            Assert.Equal(prefs, got.NotificationPrefs);

            TestHost.Send<DeactivateUserOnDeviceResponse>(new DeactivateUserOnDeviceRequest { UserId = "alice", DeviceToken = "dev-1", ClientId = "c" });
            // After deactivation, the same lookup reports the device as inactive.
            Assert.False(TestHost.Send<GetDeviceNotificationSubscriptionsResponse>(new GetDeviceNotificationSubscriptionsRequest { UserId = "alice", DeviceToken = "dev-1", ClientId = "c" }).ACTIVE);
        }
    }
}
