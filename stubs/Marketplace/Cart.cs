// Stand-in for the marketplace's cart service (createCart, setShippingAddress, updateCart) and,
// behind it, the payment service (initPayment). Carts are priced from the items: shipping services
// follow the address's country, and California addresses pay sales tax. The payment stand-in
// answers unpaid unless MarketplaceState.PaymentsAuthorized is set by a test's own call.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        private static XElement CartError(XNamespace ns, string id, string message)
        {
            return new XElement(ns + "operationErrors", new XElement(ns + "error",
                new XElement(ns + "errorId", id), new XElement(ns + "domain", "Cart"), new XElement(ns + "severity", "Error"),
                new XElement(ns + "category", id == kBadToken ? "Security" : "Request"), new XElement(ns + "message", message)));
        }

        private Reply CartCall(Call call, XNamespace ns, string operation)
        {
            MarketplaceState.User user = SoaUser(call);
            string wrapper = operation == "setShippingAddress" ? "shippingResponse" : "cartResponse";
            Func<string, string, Reply> fail = (id, message) => new Reply
            {
                Xml = new XElement(ns + (operation + "Response"), new XElement(ns + "ack", "Failure"),
                    operation == "initPayment" ? CartError(ns, id, message) : new XElement(ns + wrapper, CartError(ns, id, message)))
            };
            if (user == null)
                return fail(kBadToken, "The IAF token is not valid.");
            MarketplaceState.Cart cart;
            if (operation == "createCart")
            {
                XElement input = call.Body.Element(ns + "lineItemInput");
                string baseIdentifier = (string)input.Element(ns + "lineItemIdentifier").Element(ns + "baseIdentifier");
                MarketplaceState.Item item = State.FindItem(baseIdentifier.Substring(baseIdentifier.IndexOf('=') + 1));
                if (item == null || item.End <= Now)
                    return fail("1001", "The item is not available.");
                cart = new MarketplaceState.Cart { Id = State.NextId("C"), Buyer = user, Item = item, Quantity = (int)input.Element(ns + "requestedQuantity") };
                State.Carts[cart.Id] = cart;
            }
            else if (!State.Carts.TryGetValue((string)call.Body.Element(ns + "cartIdentifier") ?? "", out cart) || cart.Buyer != user)
                return fail("1002", "No such cart.");
            else if (operation == "setShippingAddress")
            {
                cart.Address = new XElement(call.Body.Element(ns + "address"));
                cart.Shipping = null;
            }
            else if (operation == "updateCart")
            {
                string chosen = (string)call.Body.Elements(ns + "shippingService").Descendants(ns + "shippingServiceIdentifier").FirstOrDefault();
                if (!ShippingChoices(cart).Any(c => c.Item1 == chosen))
                    return fail("1003", "The shipping service is not available for this address.");
                cart.Shipping = chosen;
            }
            else
            {
                if (!State.PaymentsAuthorized)
                    return fail("1004", "The payment was not authorized.");
                return SoaReply(ns, operation, new XElement(ns + "returnURL", (string)call.Body.Element(ns + "returnURL")),
                    new XElement(ns + "paymentToken", State.NextId("PAY")));
            }
            return SoaReply(ns, operation, new XElement(ns + wrapper, CartNode(ns, cart)));
        }

        /// <summary>The services a cart's line may ship with: identifier, name and cost.</summary>
        private Tuple<string, string, decimal>[] ShippingChoices(MarketplaceState.Cart cart)
        {
            MarketplaceState.Item item = cart.Item;
            string country = (string)cart.Address?.Element(cart.Address.Name.Namespace + "country");
            if (country != null && country != State.SiteCountries[item.Site])
                return new[] { Tuple.Create("INTL", "InternationalPriorityShipping", Math.Max(10m, item.Shipping * 2)) };
            return new[]
            {
                Tuple.Create("STD", ShippingServiceOf(item), item.Shipping),
                Tuple.Create("EXP", "ExpeditedShipping", item.Shipping + 10m)
            };
        }

        private XElement CartNode(XNamespace ns, MarketplaceState.Cart cart)
        {
            MarketplaceState.Item item = cart.Item;
            var choices = ShippingChoices(cart);
            var selected = choices.FirstOrDefault(c => c.Item1 == cart.Shipping) ?? choices[0];
            XNamespace addressNs = cart.Address?.Name.Namespace;
            bool taxed = cart.Address != null && (string)cart.Address.Element(addressNs + "country") == "US"
                && (string)cart.Address.Element(addressNs + "stateOrProvince") == "CA";
            decimal price = item.Price * cart.Quantity;
            decimal tax = taxed ? Math.Round(price * 0.0825m, 2) : 0m;
            Func<string, decimal, XElement> amount = (name, value) => new XElement(ns + name, new XAttribute("currencyId", item.Currency), Money(value));
            Func<Tuple<string, string, decimal>, string, XElement> service = (c, name) => new XElement(ns + name,
                new XElement(ns + "shippingServiceIdentifier", c.Item1), new XElement(ns + "shippingServiceName", c.Item2),
                new XElement(ns + "shippingServiceCategory", c.Item1 == "EXP" ? "Expedited" : "Standard"), amount("shippingCost", c.Item3));
            Func<XElement> summary = () => new XElement(ns + "totalSummary", amount("priceSubtotal", price), amount("shippingSubtotal", selected.Item3),
                amount("taxSubtotal", tax), amount("total", price + selected.Item3 + tax));
            return new XElement(ns + "cart",
                new XElement(ns + "cartIdentifier", cart.Id),
                new XElement(ns + "group",
                    new XElement(ns + "cartGroupIdentifier", cart.Id + "-1"),
                    new XElement(ns + "lineItem",
                        new XElement(ns + "cartLineItemIdentifier", cart.Id + "-1-1"),
                        new XElement(ns + "title", item.Title),
                        new XElement(ns + "quantity", cart.Quantity),
                        amount("price", item.Price),
                        choices.Select(c => service(c, "availableShippingService")),
                        service(selected, "selectedShippingService"),
                        new XElement(ns + "tax", amount("salesTaxAmount", tax),
                            new XElement(ns + "salesTaxPercent", taxed ? "8.25" : "0"), new XElement(ns + "shippingIncludedInTax", "false"))),
                    new XElement(ns + "seller", new XElement(ns + "userIdentifier", item.Seller)),
                    summary()),
                cart.Address == null ? null : new XElement(ns + "address", cart.Address.Elements().Select(e => new XElement(ns + e.Name.LocalName, e.Value))),
                summary());
        }
    }
}
