/*
 * Holds XML element names for Trading request bodies. kElementNameQuantity repeats a value also
 * defined in EbayConstants, so either constant produces the same element name.
 */
using System;
using eBay.Common.Shared.Logging;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;

namespace eBay.Common.eBay.API.Services.Trading
{
    class TradingConstants
    {
        public const string kElementNameOffer = "Offer";
        public const string kElementNameAction = "Action";
        public const string kElementNameBestOfferId = "BestOfferID";
        public const string kElementNameMaxBid = "MaxBid";
        public const string kElementNameMessage = "Message";
        public const string kElementNameQuantity = "Quantity";

        public const string kElementNameUserConsent = "UserConsent";
        public const string kElementNameDetailLevel = "DetailLevel";
    }
}
