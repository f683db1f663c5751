// Stand-in for the marketplace's SOA services (sign-in, address book, finding, device
// configuration, mobile tracking), routed by X-EBAY-SOA-OPERATION-NAME. Each answer is the
// operation's response element in the request's namespace, in a SOAP 1.2 envelope when the request
// came in one; failures carry ack Failure and an errorMessage. Sign-in is a plain stand-in: it
// checks the user and password of the data and issues a session token.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        private Reply Soa(Call call, string operation)
        {
            XNamespace ns = call.Body.Name.Namespace;
            switch (operation)
            {
                case "authenticate":
                    return Authenticate(call, ns);
                case "getAddresses":
                    return GetAddresses(call, ns);
                case "findItemsAdvanced":
                    return FindItemsAdvanced(call, ns);
                case "getConfiguration":
                    return GetConfiguration(call, ns);
                case "trackEvent":
                    return TrackEvent(call, ns);
                case "saveFavoriteSearch":
                case "removeFavoriteSearch":
                case "retrieveFavoriteSearchWithAttributes":
                    return SavedSearches(call, ns, operation);
                case "createCart":
                case "setShippingAddress":
                case "updateCart":
                case "initPayment":
                    return CartCall(call, ns, operation);
                case "activateUserOnDevice":
                case "deactivateUserOnDevice":
                case "getDeviceNotificationSubscriptions":
                case "setDeviceNotificationSubscriptions":
                    return DeviceNotifications(call, ns, operation);
                case "removeFromWonList":
                case "removeFromDidntWinList":
                    return HideFromList(call, ns, operation);
                default:
                    return SoaError(ns, operation, "1", "System", "Unsupported operation " + operation + ".");
            }
        }

        private static Reply SoaReply(XNamespace ns, string operation, params object[] content)
        {
            return new Reply { Xml = new XElement(ns + (operation + "Response"), new XElement(ns + "ack", "Success"), content) };
        }

        private static Reply SoaError(XNamespace ns, string operation, string errorId, string category, string message, string domain = "Marketplace", string subdomain = null)
        {
            return new Reply
            {
                Xml = new XElement(ns + (operation + "Response"), new XElement(ns + "ack", "Failure"),
                    new XElement(ns + "errorMessage", new XElement(ns + "error",
                        new XElement(ns + "errorId", errorId),
                        new XElement(ns + "domain", domain),
                        subdomain == null ? null : new XElement(ns + "subdomain", subdomain),
                        new XElement(ns + "severity", "Error"),
                        new XElement(ns + "category", category),
                        new XElement(ns + "message", message))))
            };
        }

        /// <summary>The signed-in user of an SOA call, from its IAF token header.</summary>
        private MarketplaceState.User SoaUser(Call call)
        {
            return State.UserOfToken(call.Header("X-EBAY-SOA-SECURITY-IAFTOKEN"));
        }

        private Reply Authenticate(Call call, XNamespace ns)
        {
            XElement credentials = call.Body.Element(ns + "credentials");
            MarketplaceState.User user;
            State.Users.TryGetValue(((string)credentials.Element(ns + "userId") ?? "").ToLowerInvariant(), out user);
            if (user == null || user.Password != (string)credentials.Element(ns + "password"))
                return SoaError(ns, "authenticate", "2001", "Application", "Invalid user id or password.", "Security");
            return SoaReply(ns, "authenticate", new XElement(ns + "token", State.IssueToken(user)));
        }

        private Reply GetAddresses(Call call, XNamespace ns)
        {
            MarketplaceState.User user = SoaUser(call);
            if (user == null)
                return SoaError(ns, "getAddresses", kBadToken, "Security", "The IAF token is not valid.", "Security");
            return SoaReply(ns, "getAddresses", user.Addresses.Select(a => new XElement(ns + "userAddress",
                new XElement(ns + "addressId", (string)a.Attribute("id")),
                new XElement(ns + "addressStatus", (string)a.Attribute("status")),
                new XElement(ns + "addressFields",
                    new[] { "name", "street1", "street2", "city", "stateOrProvince", "country", "postalCode" }
                        .Where(f => a.Attribute(f) != null).Select(f => new XElement(ns + f, (string)a.Attribute(f)))))));
        }

        private Reply GetConfiguration(Call call, XNamespace ns)
        {
            return SoaReply(ns, "getConfiguration",
                new XElement(ns + "configurationVersion", (string)State.Configuration.Attribute("version")),
                State.Configuration.Elements("set").Select(set => new XElement(ns + "configuration",
                    new XElement(ns + "name", (string)set.Attribute("name")),
                    set.Elements("property").Select(p => new XElement(ns + "property",
                        new XElement(ns + "name", (string)p.Attribute("name")),
                        new XElement(ns + "value", (string)p.Attribute("value")))))));
        }

        /// <summary>
        /// Keeps the session and its events, and answers with the device's rover cookie, made on
        /// the device's first call.
        /// </summary>
        private Reply TrackEvent(Call call, XNamespace ns)
        {
            if (string.IsNullOrEmpty(call.Header("X-EBAY-MOBILE-MTS-APPID")))
                return SoaError(ns, "trackEvent", "3", "Request", "Missing application id.");
            State.TrackingSessions.Add(call.Body);
            string device = call.Header("X-EBAY3PP-DEVICE-ID") ?? "";
            string cookie;
            if (!State.RoverCookies.TryGetValue(device, out cookie))
                State.RoverCookies[device] = cookie = "rover-" + Guid.NewGuid().ToString("N").Substring(0, 12);
            return SoaReply(ns, "trackEvent", new XElement(ns + "responseProperties",
                new XElement(ns + "key", "rovercookie"), new XElement(ns + "value", cookie)));
        }
    }
}
