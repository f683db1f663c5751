/*
 * Turns the Trading service's reply to an offer or bid into typed fields. SetupFromResponse runs
 * the shared base parsing first. When content is ready it calls ParseResponse, which reads the
 * BestOffer, SellingStatus, transaction and rover nodes from contentNode. Otherwise, for the
 * quantity error code, it pulls the adjusted available quantity out of the error parameters.
 * IsQuantityError and AdjustedQuantityAvailable let callers react to that case, with -1 meaning no
 * value was found.
 */
using System;
using System.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;
using eBay.Common.Shared.Logging;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class PlaceOfferResponse : EbayTradingResponse
    {
        #region Properties

        public string BestOfferID
        {
            get;
            set;
        }
        public BestOfferStatusType BestOfferStatus
        {
            get;
            set;
        }

        // CurrentPrice
        public AmountType CurrentPrice
        {
            get;
            set;
        }
        // Currency converted CurrentPrice
        public AmountType ConvertedCurrentPrice
        {
            get;
            set;
        }
        public string HighBidderID
        {
            get;
            set;
        }
        public AmountType MinimumToBid
        {
            get;
            set;
        }
        public bool ReserveMet
        {
            get;
            set;
        }

        // Transaction ID from Offer
        public string TransactionID
        {
            get;
            set;
        }
        // Transaction ID from bid
        public string BidTransactionID
        {
            get;
            set;
        }

        // roverResultUrl
        public string RoverROIUrl
        {
            get;
            set;
        }

        // AdjustedQuantityAvailable
        public int AdjustedQuantityAvailable
        {
            get;
            set;
        }
        /// <summary>
        /// True for the same error code that SetupFromResponse checks before filling
        /// AdjustedQuantityAvailable, so callers can test this first and then read the quantity.
        /// </summary>
        public bool IsQuantityError
        {
            get
            {
                return this.TradingErrorCode == EbayErrorCodes.kQuantityError;
            }
        }
        #endregion

        #region Init
        public PlaceOfferResponse()
        {
            // -1 marks that no adjusted quantity was reported. It stays -1 on success, on other
            // errors, and when the parameter is absent or its value fails int.Parse.
            AdjustedQuantityAvailable = -1;
        }
        #endregion

        internal override void SetupFromResponse()
        {
            // Base parsing must run first, because IsContentReady, TradingErrorCode and
            // ApiErrorList are all read right after it.
            base.SetupFromResponse();

            if (IsContentReady())
            {
                ParseResponse();
                return;
            }

            // Check for special error: 47 = QuantityAdjusted
            if (TradingErrorCode == EbayErrorCodes.kQuantityError)
            {
                try
                {
                    // didSetData keeps only the first match: the first non-warning error whose
                    // parameter list holds ID "0" supplies the value, and any later matches are
                    // ignored.
                    bool didSetData = false;
                    if (ApiErrorList != null)
                    {
                        foreach (var apiError in ApiErrorList)
                        {
                            if (!didSetData && !apiError.IsWarningSeverity && apiError.ParametersList != null)
                            {
                                foreach (var idPair in apiError.ParametersList)
                                {
                                    // Accrding to the Trading Doc: parameter ID of AdjustedQuantityAvailable is 0
                                    if (!didSetData && idPair.Item1 == "0")
                                    {
                                        // Example: a parameter pair ("0", "3") sets
                                        // AdjustedQuantityAvailable to 3. A non-numeric value
                                        // throws here before the assignment, so the catch below
                                        // logs it and the -1 default remains.
                                        AdjustedQuantityAvailable = int.Parse(idPair.Item2);
                                        didSetData = true;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LoggingManager.Instance.Log(e, null);
                }
            }
        }


        internal void ParseResponse()
        {
            // Parse current BestOffer status
            XElement bestOfferNode = contentNode.Element(serviceNS + "BestOffer");
            // When the BestOffer node is absent, BestOfferID and BestOfferStatus keep their
            // previous values.
            if (bestOfferNode != null)
            {
                this.BestOfferID = bestOfferNode.GetChildString(serviceNS + "BestOfferID");
                
                // Get best offer status
                string status = bestOfferNode.GetChildString(serviceNS + "Status");
                if (!string.IsNullOrEmpty(status))
                {
                    try
                    {
                        // Parsing ignores letter case, so a status that differs from a member name
                        // only in case still maps. A value that names no member throws and falls
                        // back to None. An empty or missing Status leaves the property unchanged.
                        BestOfferStatus = (BestOfferStatusType)Enum.Parse(typeof(BestOfferStatusType), status, true);
                    }
                    catch
                    {
                        BestOfferStatus = BestOfferStatusType.None;
                    }
                }
            }

            // Parse price status
            XElement sellingStatusNode = contentNode.Element(serviceNS + "SellingStatus");
            // The three amounts, the high bidder and ReserveMet are read only when SellingStatus
            // is present. Otherwise they keep their previous values.
            if (sellingStatusNode != null)
            {
                this.CurrentPrice = ModelBuilder.ToAmountType(sellingStatusNode.Element(serviceNS + "CurrentPrice"));
                this.ConvertedCurrentPrice = ModelBuilder.ToAmountType(sellingStatusNode.Element(serviceNS + "ConvertedCurrentPrice"));

                XElement highBidderNode = sellingStatusNode.Element(serviceNS + "HighBidder");
                if (highBidderNode != null)
                {
                    // HighBidderID is set only when the HighBidder node exists, and otherwise
                    // keeps its prior value.
                    this.HighBidderID = highBidderNode.GetChildString(serviceNS + "UserID");
                }

                this.MinimumToBid = ModelBuilder.ToAmountType(sellingStatusNode.Element(serviceNS + "MinimumToBid"));
                this.ReserveMet = sellingStatusNode.GetChildBool(serviceNS + "ReserveMet", true);
            }

            // Parse Transaction IDs
            this.TransactionID = contentNode.GetChildString(serviceNS + "TransactionID");
            this.BidTransactionID = contentNode.GetChildString(serviceNS + "BidTransactionID");

            // Parse other extra information
            XElement roverResultnode = contentNode.Element(serviceNS + "RoverROIResult");
            if (roverResultnode != null)
            {
                RoverROIUrl = roverResultnode.GetChildString(serviceNS + "RoverROIUrl");
            }
        }
    }
}
