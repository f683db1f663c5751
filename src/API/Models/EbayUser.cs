/*
 * Holds an eBay user's profile and feedback figures, formats two of them for display, and copies
 * API-supplied values onto an existing instance. The constructor sets only Username, and
 * PartialCopy then fills every other property from another instance. The usual order is therefore
 * to create the user with a name and copy the remaining data in afterwards. UsernameAndScore and
 * FeedbackRateFormatted are recomputed on each read from the stored values.
 */
using System;

namespace eBay.Common.eBay.API.Models
{
    // Various pieces of information about an eBay user
    public class EbayUser
    {
        // -------------------------------------------------------------------------------------
        // Generic user info
        // -------------------------------------------------------------------------------------

        public string Username { get; set; }
        public string UserImageUrl { get; set; }
        public bool IsStoreOwner { get; set; }
        public bool IsTopRatedSeller { get; set; }

        // -------------------------------------------------------------------------------------
        // Feedback info
        // -------------------------------------------------------------------------------------

        public int Score { get; set; }
        /// <summary>
        /// Nullable, so an unknown registration date stays null instead of DateTime.MinValue.
        /// </summary>
        public DateTime? UserSince { get; set; }
        public string UserRegistrationSite { get; set; }
        /// <summary>
        /// FeedbackRateFormatted appends a percent sign without scaling, so a value of 98.76 is
        /// shown as 98.8%.
        /// </summary>
        public double FeedbackRate { get; set; }

        /// <summary>
        /// Positive, neutral and negative counts each come in three variants, and PartialCopy
        /// copies all nine.
        /// </summary>
        public int Positive1MO { get; set; }
        public int Positive6MO { get; set; }
        public int Positive12MO { get; set; }

        public int Neutral1MO { get; set; }
        public int Neutral6MO { get; set; }
        public int Neutral12MO { get; set; }

        public int Negative1MO { get; set; }
        public int Negative6MO { get; set; }
        public int Negative12MO { get; set; }

        /// <summary>
        /// Each seller rating pairs a count with a star rate; neither is range-checked here.
        /// </summary>
        public int SellerItemAsDescribedNumber { get; set; }
        public double SellerItemAsDescribedStarRate { get; set; }

        public int SellerCommunicationNumber { get; set; }
        public double SellerCommunicationStarRate { get; set; }

        public int SellerShippingTimeNumber { get; set; }
        public double SellerShippingTimeStarRate { get; set; }

        public int SellerShippingChargesNumber { get; set; }
        public double SellerShippingChargesStarRate { get; set; }

        public bool SellerHasDetails { get; set; }

        // -------------------------------------------------------------------------------------
        // Conveniences
        // -------------------------------------------------------------------------------------

        public string UsernameAndScore
        {
            get
            {
                string usernameAndScore = null;
                // A null or empty Username is returned as it is, so the result is never a score on
                // its own.
                if (String.IsNullOrEmpty(Username)) return Username;

                usernameAndScore = Username;

                // Sometimes we don't get a FB score or it doesn't have a number.  Then we return
                // only the username now.
                if (Score > 0)
                {
                    // N0 adds group separators with no decimals according to the current culture;
                    // for example, Username "seller1" with Score 12345 gives "seller1 (12,345)"
                    // under an English culture.
                    usernameAndScore = String.Format("{0} ({1})", Username, Score.ToString("N0"));
                }

                return usernameAndScore;
            }
        }

        public string FeedbackRateFormatted
        {
            get
            {
                // An exact zero gives "0%" rather than the "0.0%" that F1 would produce.
                if (FeedbackRate == 0)
                {
                    return "0%";
                }

                return String.Format("{0}%", FeedbackRate.ToString("F1"));
            }
        }

        // -----------------------------------------------------------------------------------------------------
        public EbayUser(string userName = null)
        {
            // Only the name is set here; every count and rate starts at zero, and the nullable and
            // string fields start at null.
            Username = userName;
        }

        // The username will always be available from the listing, but the rest will always
        // come from the API.  Therefore we only need to copy a few things from the listing to the API.
        // Assume the params aren't null.
        public void PartialCopy(EbayUser inUser)
        {
            // Username is not copied. This throws on a null inUser.
            UserImageUrl = inUser.UserImageUrl;
            IsStoreOwner = inUser.IsStoreOwner;
            IsTopRatedSeller = inUser.IsTopRatedSeller;
            // Values are overwritten without checks, so a zero or null in inUser replaces whatever
            // this instance already held.
            Score = inUser.Score;
            UserSince = inUser.UserSince;
            UserRegistrationSite = inUser.UserRegistrationSite;
            FeedbackRate = inUser.FeedbackRate;

            Positive1MO = inUser.Positive1MO;
            Positive6MO = inUser.Positive6MO;
            Positive12MO = inUser.Positive12MO;

            Neutral1MO = inUser.Neutral1MO;
            Neutral6MO = inUser.Neutral6MO;
            Neutral12MO = inUser.Neutral12MO;

            Negative1MO = inUser.Negative1MO;
            Negative6MO = inUser.Negative6MO;
            Negative12MO = inUser.Negative12MO;

            SellerItemAsDescribedNumber = inUser.SellerItemAsDescribedNumber;
            SellerItemAsDescribedStarRate = inUser.SellerItemAsDescribedStarRate;

            SellerCommunicationNumber = inUser.SellerCommunicationNumber;
            SellerCommunicationStarRate = inUser.SellerCommunicationStarRate;

            SellerShippingTimeNumber = inUser.SellerShippingTimeNumber;
            SellerShippingTimeStarRate = inUser.SellerShippingTimeStarRate;

            SellerShippingChargesNumber = inUser.SellerShippingChargesNumber;
            SellerShippingChargesStarRate = inUser.SellerShippingChargesStarRate;

            SellerHasDetails = inUser.SellerHasDetails;
        }
    }
}
