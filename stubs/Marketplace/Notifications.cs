// Stand-in for the marketplace's mobile device notification service: a user's registration of a
// device (activate, deactivate) and the notification preferences stored for it.
using System;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        /// <summary>Device registrations: activate, deactivate, and the stored notification preferences.</summary>
        private Reply DeviceNotifications(Call call, XNamespace ns, string operation)
        {
            MarketplaceState.User user = SoaUser(call);
            if (user == null)
                return SoaError(ns, operation, kBadToken, "Security", "The IAF token is not valid.", "Security");
            var key = Tuple.Create(user.Id, (string)call.Body.Element(ns + "deviceHandle")?.Element(ns + "deviceToken") ?? "");
            XElement device;
            if (!State.Devices.TryGetValue(key, out device))
                State.Devices[key] = device = new XElement("device", new XAttribute("active", "false"));
            switch (operation)
            {
                case "activateUserOnDevice":
                case "deactivateUserOnDevice":
                    device.SetAttributeValue("active", operation == "activateUserOnDevice" ? "true" : "false");
                    return SoaReply(ns, operation);
                case "setDeviceNotificationSubscriptions":
                    device.ReplaceNodes(call.Body.Element(ns + "preferences"));
                    return SoaReply(ns, operation);
                default:
                    return SoaReply(ns, operation, new XElement(ns + "active", (string)device.Attribute("active")),
                        device.Element(ns + "preferences") ?? new XElement(ns + "preferences"));
            }
        }
    }
}
