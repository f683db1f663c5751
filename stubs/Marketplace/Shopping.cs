// Stand-in for the marketplace's Shopping service (POST, routed by X-EBAY-API-CALL-NAME), answering
// in its XML form.
namespace Marketplace
{
    public partial class MarketplaceServer
    {
        private Reply Shopping(Call call, string callName)
        {
            switch (callName)
            {
                case "GeteBayTime":
                    return new Reply { Xml = UrnResponse(callName, "Success") };
                default:
                    return TradingError(callName, 1, "Unsupported call " + callName + ".");
            }
        }
    }
}
