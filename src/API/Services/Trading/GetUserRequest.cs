/*
 * Builds a GetUser call. The UserID and IncludeFeatureEligibility nodes are added only when a
 * non-empty user ID is given, while DetailLevel ReturnAll is always added.
 */
namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetUserRequest : EbayTradingRequest 
    {
        public string UserID { get; set; }

        public GetUserRequest(string userID)
            : base("GetUserRequest")
        {
            verb = "GetUser";
            ResponseClass = typeof(GetUserResponse);

            UserID = userID;
        }

        internal override void BuildRequest()
        {
            base.BuildRequest();

            if (!string.IsNullOrEmpty(UserID))
            {
                AddNodeToXmlBodyRootNode("UserID", UserID);
                AddNodeToXmlBodyRootNode("IncludeFeatureEligibility", "true");
            }

            AddNodeToXmlBodyRootNode("DetailLevel", "ReturnAll");
        }
    }
}
