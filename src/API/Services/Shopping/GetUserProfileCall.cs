/*
 * Sends a Shopping-service GetUserProfile call for one user ID and turns the reply into typed
 * profile data. The request writes UserID and an optional comma-joined IncludeSelector into the
 * XML body after the base class has built it. On reply, SetupFromResponse runs ProcessResponse
 * only when content is ready. That fills scalar properties from the User element, and per-period
 * count lists plus averaged detail ratings from FeedbackHistory. Lookups over those lists give 0
 * for anything absent, and UpdateEbayUser copies a fixed subset into an EbayUser using the 30, 180
 * and 365 day periods and four named rating details.
 */
using System;
using System.Collections.Generic;
using eBay.Common.eBay.API.Support;
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;

namespace eBay.Common.eBay.API.Services.Shopping
{
    /// <summary>
    /// Request for one user's profile; the three Include flags decide which optional sections the
    /// service is asked to return.
    /// </summary>
    public class GetUserProfileRequest : EbayShoppingRequest
    {
        public string UserId { get; set; }

        public bool IncludeDetails { get; set; }
        public bool IncludeFeedbackDetails { get; set; }
        public bool IncludeFeedbackHistory { get; set; }

        /// <summary>
        /// Sets the verb and the response type used for the reply; the Include flags start false,
        /// so without further setup the request carries no IncludeSelector.
        /// </summary>
        public GetUserProfileRequest(string userID) : base("GetUserProfileRequest")
        {
            this.verb = "GetUserProfile";
            this.ResponseClass = typeof(GetUserProfileResponse);
            this.UserId = userID;
        }

        internal override void BuildRequest()
        {
            // Base body setup runs first so the root node exists before UserID and then
            // IncludeSelector are appended, in that order.
            base.BuildRequest();

            this.AddNodeToXmlBodyRootNode("UserID", this.UserId);
            // An empty selector, which happens when every flag is false, leaves the element out
            // entirely rather than sending it blank.
            String include = GetIncludeSelector();
            if ( ! String.IsNullOrEmpty(include) )
            {
                this.AddNodeToXmlBodyRootNode("IncludeSelector", include);
            }
        }

        /// <summary>
        /// Joins the names of the set flags with commas in a fixed order, adding a comma only when
        /// something already precedes it. For example, IncludeDetails false with the other two true
        /// yields FeedbackDetails,FeedbackHistory; all three true yields
        /// Details,FeedbackDetails,FeedbackHistory.
        /// </summary>
        private String GetIncludeSelector()
        {
            String includeElements = String.Empty;
            if (IncludeDetails)
            {
                includeElements += "Details";
            }
            if (IncludeFeedbackDetails)
            {
                if (!String.IsNullOrEmpty(includeElements))
                {
                    includeElements += ",";
                }
                includeElements += "FeedbackDetails";
            }
            if (IncludeFeedbackHistory)
            {
                if (!String.IsNullOrEmpty(includeElements))
                {
                    includeElements += ",";
                }
                includeElements += "FeedbackHistory";
            }
            return includeElements;
        }


    }

    /// <summary>
    /// Profile reply. Properties keep their defaults (null strings, false, 0, null date) when
    /// ProcessResponse never assigns them, and the feedback lists stay null when FeedbackHistory is
    /// absent.
    /// </summary>
    public class GetUserProfileResponse : EbayShoppingResponse
    {
        public String UserId { get; protected set; }
        public String AboutMeUrl { get; protected set; }
        public String FeedbackDetailsUrl { get; protected set; }
        public Boolean FeedbackPrivate { get; protected set; }
        public String FeedbackRatingStar { get; protected set; }
        public int FeedbackScore { get; protected set; }
        public double FeedbackRate { get; protected set; }
        public String MyWorldLargeImage { get; protected set; }
        public String MyWorldSmallImage { get; protected set; }
        public String MyWorldUrl { get; protected set; }
        public Boolean NewUser { get; protected set; }
        public DateTime? RegistrationDate { get; protected set; }
        public String RegistrationSite { get; protected set; }
        public String ForgotUserIdSite { get; protected set; }
        public String ForgotPasswordSite { get; protected set; }
        public String ReviewsAndGuidesUrl { get; protected set; }
        public String SellerBusinessType { get; protected set; }
        public String SellerItemsUrl { get; protected set; }
        public String SellerLevel { get; protected set; }
        public String Status { get; protected set; }
        public String StoreName { get; protected set; }
        public String StoreUrl { get; protected set; }
        public Boolean TopRatedSeller { get; protected set; }
        public String UniqueNegativeFeedbackCount { get; protected set; }
        public String UniquePositiveFeedbackCount { get; protected set; }

        /// <summary>
        /// Each tuple is a period length in days and the count reported for it, kept in reply
        /// order; a list is created only when its first period element is seen.
        /// </summary>
        protected List<Tuple<int, int>> _bidRetractionList;
        protected List<Tuple<int, int>> _negativeFeedbackList;
        protected List<Tuple<int, int>> _neutralFeedbackList;
        protected List<Tuple<int, int>> _positiveFeedbackList;
        protected List<Tuple<int, int>> _totalFeedbackList;
        /// <summary>
        /// Each tuple holds the rating detail name, its rating divided by 5, and its rating count.
        /// </summary>
        protected List<Tuple<String, double, int>> _averageDetailsList;

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            // Parsing is skipped when the base class reports no usable content, leaving every
            // property at its default.
            if ( IsContentReady() )
            {
                this.ProcessResponse();
            }
        }

        internal override void ProcessResponse()
        {
            // User and FeedbackHistory are handled independently, so either may be present without
            // the other.
            XElement userNode = this.contentNode.Element(serviceNS + "User");
            if ( userNode != null )
            {
                this.ParseUserNode(userNode);
            }

            XElement feedbackHistoryNode = this.contentNode.Element(this.serviceNS + "FeedbackHistory");
            if ( feedbackHistoryNode != null )
            {
                this.ParseFeedbackHistoryNode(feedbackHistoryNode);
            }
        }

        protected void ParseUserNode(XElement node)
        {
            this.UserId = node.GetChildString(this.serviceNS + "UserID");
            this.AboutMeUrl = node.GetChildString(this.serviceNS + "AboutMeURL");
            this.FeedbackDetailsUrl = node.GetChildString(this.serviceNS + "FeedbackDetailsURL");
            this.FeedbackPrivate = node.GetChildBool(this.serviceNS + "FeedbackPrivate");
            this.FeedbackRatingStar = node.GetChildString(this.serviceNS + "FeedbackRatingStar");
            this.FeedbackScore = node.GetChildInteger(this.serviceNS + "FeedbackScore",-1);
            // FeedbackRate is read from the PositiveFeedbackPercent element.
            this.FeedbackRate = node.GetChildDouble(this.serviceNS + "PositiveFeedbackPercent");
            this.MyWorldLargeImage = node.GetChildString(this.serviceNS + "MyWorldLargeImage");
            this.MyWorldSmallImage = node.GetChildString(this.serviceNS + "MyWorldSmallImage");
            this.MyWorldUrl = node.GetChildString(this.serviceNS + "MyWorldUrl");
            this.NewUser = node.GetChildBool(this.serviceNS + "NewUser");
            // Kept as DateTime?, which UpdateEbayUser passes through unchanged to UserSince.
            this.RegistrationDate = node.GetChildDateTime(this.serviceNS + "RegistrationDate");
            this.RegistrationSite = node.GetChildString(this.serviceNS + "RegistrationSite");
            this.ForgotUserIdSite = node.GetChildString(this.serviceNS + "ForgotUserIdSite");
            this.ForgotPasswordSite = node.GetChildString(this.serviceNS + "ForgotPasswordSite");
            this.ReviewsAndGuidesUrl = node.GetChildString(this.serviceNS + "ReviewsAndGuidesUrl");
            this.SellerBusinessType = node.GetChildString(this.serviceNS + "SellerBusinessType");
            this.SellerItemsUrl = node.GetChildString(this.serviceNS + "SellerItemsUrl");
            this.SellerLevel = node.GetChildString(this.serviceNS + "SellerLevel");
            this.Status = node.GetChildString(this.serviceNS + "Status");
            this.StoreName = node.GetChildString(this.serviceNS + "StoreName");
            this.StoreUrl = node.GetChildString(this.serviceNS + "StoreUrl");
            this.TopRatedSeller = node.GetChildBool(this.serviceNS + "TopRatedSeller");
        }

        /// <summary>
        /// Reads five kinds of period lists, the two unique counts as raw strings, and the averaged
        /// rating details. The lists are appended to, not reset, and lookups return the earliest
        /// entry for a given period or detail.
        /// </summary>
        protected void ParseFeedbackHistoryNode(XElement node)
        {
            IEnumerable<XElement> bidNodes = node.Elements(this.serviceNS + "BidRetractionFeedbackPeriods");
            foreach (XElement bidNode in bidNodes)
            {
                // Lazy creation keeps the list null when no such element exists, which
                // GetCountFromList reports as 0.
                if (_bidRetractionList == null)
                {
                    _bidRetractionList = new List<Tuple<int, int>>();
                }
                int days = bidNode.GetChildInteger(this.serviceNS + "PeriodInDays");
                int count = bidNode.GetChildInteger(this.serviceNS + "Count");
                _bidRetractionList.Add(new Tuple<int, int>(days, count));
            }

            IEnumerable<XElement> negativeNodes = node.Elements(this.serviceNS + "NegativeFeedbackPeriods");
            foreach (XElement negativeNode in negativeNodes)
            {
                if (_negativeFeedbackList == null)
                {
                    _negativeFeedbackList = new List<Tuple<int, int>>();
                }
                int days = negativeNode.GetChildInteger(this.serviceNS + "PeriodInDays");
                int count = negativeNode.GetChildInteger(this.serviceNS + "Count");
                _negativeFeedbackList.Add(new Tuple<int, int>(days, count));
            }

            IEnumerable<XElement> neutralNodes = node.Elements(this.serviceNS + "NeutralFeedbackPeriods");
            foreach (XElement neutralNode in neutralNodes)
            {
                if (_neutralFeedbackList == null)
                {
                    _neutralFeedbackList = new List<Tuple<int, int>>();
                }
                int days = neutralNode.GetChildInteger(this.serviceNS + "PeriodInDays");
                int count = neutralNode.GetChildInteger(this.serviceNS + "Count");
                _neutralFeedbackList.Add(new Tuple<int, int>(days, count));
            }

            IEnumerable<XElement> positiveNodes = node.Elements(this.serviceNS + "PositiveFeedbackPeriods");
            foreach (XElement positiveNode in positiveNodes)
            {
                if (_positiveFeedbackList == null)
                {
                    _positiveFeedbackList = new List<Tuple<int, int>>();
                }
                int days = positiveNode.GetChildInteger(this.serviceNS + "PeriodInDays");
                int count = positiveNode.GetChildInteger(this.serviceNS + "Count");
                _positiveFeedbackList.Add(new Tuple<int, int>(days, count));
            }

            IEnumerable<XElement> totalNodes = node.Elements(this.serviceNS + "TotalFeedbackPeriods");
            foreach (XElement totalNode in totalNodes)
            {
                if (_totalFeedbackList == null)
                {
                    _totalFeedbackList = new List<Tuple<int, int>>();
                }
                int days = totalNode.GetChildInteger(this.serviceNS + "PeriodInDays");
                int count = totalNode.GetChildInteger(this.serviceNS + "Count");
                _totalFeedbackList.Add(new Tuple<int, int>(days, count));
            }

            // These two counts are kept as strings exactly as sent, with no numeric parsing.
            this.UniqueNegativeFeedbackCount = node.GetChildString(this.serviceNS + "UniqueNegativeFeedbackCount");
            this.UniquePositiveFeedbackCount = node.GetChildString(this.serviceNS + "UniquePositiveFeedbackCount");

            IEnumerable<XElement> averageNodes = node.Elements(this.serviceNS + "AverageRatingDetails");
            if ( averageNodes != null )
            {
                foreach (XElement averageNode in averageNodes)
                {
                    if (_averageDetailsList == null)
                    {
                        _averageDetailsList = new List<Tuple<String, double, int>>();
                    }
                    String detail = averageNode.GetChildString(this.serviceNS + "RatingDetail");
                    //rating is 1-5, need to adjust to comply with ratingbar, 0-1
                    double rating = averageNode.GetChildDouble(this.serviceNS + "Rating") / 5;
                    // A Rating of 4.5 is stored as 0.9, and a Rating of 5 as 1.0.
                    int count = averageNode.GetChildInteger(this.serviceNS + "RatingCount");
                    _averageDetailsList.Add(new Tuple<String, double, int>(detail, rating, count));
                }
            }
        }

        /// <summary>
        /// Linear search that returns the count of the first period whose length equals
        /// inNumberOfDays. A null list and a missing period both give 0, so a caller cannot tell an
        /// unreported period from a reported zero. With periods (30, 4) and (180, 9), asking for
        /// 180 returns 9 and asking for 365 returns 0.
        /// </summary>
        protected int GetCountFromList(List<Tuple<int, int>> inList, int inNumberOfDays)
        {
            if (inList == null)
            {
                return 0;
            }

            foreach (Tuple<int, int> period in inList)
            {
                if (period.Item1 == inNumberOfDays)
                {
                    return period.Item2;
                }
            }

            return 0;
        }

        /// <summary>
        /// The five public getters differ only in which list they search.
        /// </summary>
        public int GetBidRetractionCount(int inNumberOfDays)
        {
            return GetCountFromList(_bidRetractionList, inNumberOfDays);
        }

        public int GetNegativeFeedbackCount(int inNumberOfDays)
        {
            return GetCountFromList(_negativeFeedbackList, inNumberOfDays);
        }

        public int GetNeutralFeedbackCount(int inNumberOfDays)
        {
            return GetCountFromList(_neutralFeedbackList, inNumberOfDays);
        }

        public int GetPositiveFeedbackCount(int inNumberOfDays)
        {
            return GetCountFromList(_positiveFeedbackList, inNumberOfDays);
        }

        public int GetTotalFeedbackCount(int inNumberOfDays)
        {
            return GetCountFromList(_totalFeedbackList, inNumberOfDays);
        }

        /// <summary>
        /// Finds the averaged rating whose detail name equals inRatingDetail, using ordinal,
        /// case-sensitive string comparison. When the list is null or nothing matches, it returns a
        /// new tuple carrying the requested name with rating 0 and count 0, so every path returns a
        /// tuple.
        /// </summary>
        public Tuple<String, double, int> GetRatingData(String inRatingDetail)
        {
            if (_averageDetailsList == null)
            {
                return new Tuple<String, double, int>(inRatingDetail, 0, 0);
            }

            foreach (Tuple<String, double, int> rating in _averageDetailsList)
            {
                if (rating.Item1 == inRatingDetail)
                {
                    return rating;
                }
            }

            return new Tuple<String, double, int>(inRatingDetail, 0, 0);
        }

        /// <summary>
        /// Copies selected profile and feedback fields into theUser only when the reply succeeded;
        /// otherwise theUser is left untouched. The 1, 6 and 12 month counts map to the 30, 180 and
        /// 365 day periods, and each is 0 if that period was not reported.
        /// </summary>
        public void UpdateEbayUser(EbayUser theUser)
        {
            if (Success())
            {
                theUser.UserImageUrl = this.MyWorldSmallImage;
                theUser.IsTopRatedSeller = this.TopRatedSeller;
                theUser.Score = this.FeedbackScore;
                theUser.UserSince = this.RegistrationDate;
                theUser.UserRegistrationSite = this.RegistrationSite;


                theUser.FeedbackRate = this.FeedbackRate;
                theUser.Positive1MO = GetPositiveFeedbackCount(30);
                theUser.Positive6MO = GetPositiveFeedbackCount(180);
                theUser.Positive12MO = GetPositiveFeedbackCount(365);
                theUser.Neutral1MO = GetNeutralFeedbackCount(30);
                theUser.Neutral6MO = GetNeutralFeedbackCount(180);
                theUser.Neutral12MO = GetNeutralFeedbackCount(365);
                theUser.Negative1MO = GetNegativeFeedbackCount(30);
                theUser.Negative6MO = GetNegativeFeedbackCount(180);
                theUser.Negative12MO = GetNegativeFeedbackCount(365);

                Tuple<String, double, int> ratingData;
                // Item2 is the rating already scaled to 0 to 1 and Item3 is the count; a detail
                // the reply lacks writes 0 to both fields.
                ratingData = GetRatingData("ItemAsDescribed");
                if (ratingData != null)
                {
                    theUser.SellerItemAsDescribedNumber = ratingData.Item3;
                    theUser.SellerItemAsDescribedStarRate = ratingData.Item2;
                }

                ratingData = GetRatingData("Communication");
                if (ratingData != null)
                {
                    theUser.SellerCommunicationNumber = ratingData.Item3;
                    theUser.SellerCommunicationStarRate = ratingData.Item2;
                }

                ratingData = GetRatingData("ShippingTime");
                if (ratingData != null)
                {
                    theUser.SellerShippingTimeNumber = ratingData.Item3;
                    theUser.SellerShippingTimeStarRate = ratingData.Item2;
                }

                ratingData = GetRatingData("ShippingAndHandlingCharges");
                if (ratingData != null)
                {
                    theUser.SellerShippingChargesNumber = ratingData.Item3;
                    theUser.SellerShippingChargesStarRate = ratingData.Item2;
                }
            }

        }
    }
}
