// Stand-in for the marketplace's Trading service (POST, routed by X-EBAY-API-CALL-NAME): answers in
// its XML form, with its error form for a missing or unknown token.
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        /// <summary>Trading error codes the library knows: a token that does not exist or is invalid.</summary>
        public const int kNoToken = 930;
        public const int kInvalidToken = 21916984;

        /// <summary>Trading's error code for an item id that names no item.</summary>
        public const int kNoItem = 17;

        private Reply Trading(Call call, string callName)
        {
            MarketplaceState.User user = State.UserOfToken(call.Header("X-EBAY-API-IAF-TOKEN"));
            if (user == null && callName != "GeteBayDetails" && callName != "GetItem")
                return TradingError(callName, call.Header("X-EBAY-API-IAF-TOKEN") == null ? kNoToken : kInvalidToken, "The authentication token is not valid.");
            if (callName == "GetUser")
                return GetUser(user);
            if (callName == "GeteBayDetails")
                return GetEbayDetails(call);
            if (callName == "GetMyeBayBuying")
                return GetMyEbayBuying(call, user);
            if (callName == "GetMyeBaySelling")
                return GetMyEbaySelling(call, user);
            if (callName == "AddToWatchList" || callName == "RemoveFromWatchList")
                return ChangeWatchList(call, user, callName);
            string itemId = (string)call.Body.Element(Urn + "ItemID");
            MarketplaceState.Item item = itemId == null ? null : State.FindItem(itemId);
            if (itemId != null && item == null)
                return TradingError(callName, kNoItem, "Item \"" + itemId + "\" is invalid, not activated, or no longer in our database.", itemId);
            switch (callName)
            {
                case "GetItem":
                    return new Reply { Xml = UrnResponse(callName, "Success", ItemNode(item, true)) };
                case "PlaceOffer":
                    return PlaceOffer(call, user, item);
                case "GetAllBidders":
                    return GetAllBidders(item);
                case "GetBestOffers":
                    return GetBestOffers(user, item);
                case "GetItemTransactions":
                    return GetItemTransactions(call, item);
                default:
                    return TradingError(callName, 2, "Unsupported call " + callName + ".");
            }
        }

        /// <summary>A Trading or Shopping answer: the call's response element with Timestamp and Ack.</summary>
        private XElement UrnResponse(string callName, string ack, params object[] content)
        {
            return new XElement(Urn + (callName + "Response"),
                new XElement(Urn + "Timestamp", Iso(Now)), new XElement(Urn + "Ack", ack), content);
        }

        /// <summary>The Trading error form, which Shopping shares with its codes written "hi.lo".</summary>
        private Reply TradingError(string callName, object code, string message, string parameter = null)
        {
            return new Reply
            {
                Xml = UrnResponse(callName, "Failure", new XElement(Urn + "Errors",
                    new XElement(Urn + "ShortMessage", message),
                    new XElement(Urn + "LongMessage", message),
                    new XElement(Urn + "ErrorCode", code),
                    new XElement(Urn + "SeverityCode", "Error"),
                    parameter == null ? null : new XElement(Urn + "ErrorParameters", new XAttribute("ParamID", "0"), new XElement(Urn + "Value", parameter)),
                    new XElement(Urn + "ErrorClassification", "RequestError")))
            };
        }

        private Reply GetUser(MarketplaceState.User user)
        {
            var reply = new Reply
            {
                Xml = UrnResponse("GetUser", "Success", new XElement(Urn + "User",
                    new XElement(Urn + "UserID", user.Id),
                    new XElement(Urn + "RegistrationAddress",
                        new XElement(Urn + "Country", (string)user.Registration.Attribute("country")),
                        new XElement(Urn + "PostalCode", (string)user.Registration.Attribute("postalCode"))),
                    new XElement(Urn + "SellerInfo", new XElement(Urn + "StoreOwner", user.StoreOwner ? "true" : "false"))))
            };
            reply.Headers["X-Ebay-Api-Msuuid"] = user.Uid;
            return reply;
        }
    }
}
