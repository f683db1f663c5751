/*
 * Turns a GetBestOffers reply into a list of BestOffer models. SetupFromResponse parses only when
 * the base reports the content ready. ProcessResponse then walks every BestOffer element under the
 * content node and maps each one through ToBestOffer. When the reply has no such element,
 * BestOffers stays null instead of becoming an empty list.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;

using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Support;

namespace eBay.Common.eBay.API.Services.Trading
{
    public class GetBestOffersResponse : EbayTradingResponse
    {
        #region Declaration

        /// <summary>
        /// BestOffers 
        /// </summary>
        public List<BestOffer> BestOffers { get; protected set; }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns null for a null element. Otherwise it fills a new BestOffer child by child, and
        /// the model's defaults stay wherever a child is missing.
        /// </summary>
        protected BestOffer ToBestOffer(XElement element)
        {
            BestOffer bestOffer = null;
            if (element != null)
            {
                bestOffer = new BestOffer();
                XNamespace ns = EbayConstants.BaseResultServiceNamespace;
                XElement nestedNode = element.Element(ns + "BestOfferID");
                if (nestedNode != null)
                {
                    bestOffer.Id = nestedNode.Value;
                }
                nestedNode = element.Element(ns + "ExpirationTime");
                if (nestedNode != null)
                    bestOffer.EndDate = nestedNode.Value;

                nestedNode = element.Element(ns + "Buyer");
                if (nestedNode != null)
                    bestOffer.Buyer = ModelBuilder.ToEbayUser(nestedNode);
                // CurrencyId is copied from the price only when ToAmountType yields a non-null
                // amount.
                bestOffer.Price = ModelBuilder.ToAmountType(element.Element(ns + "Price"),bestOffer.Price);
                if(bestOffer.Price != null)
                    bestOffer.CurrencyId = bestOffer.Price.CurrencyID;



                string status = element.GetChildString(serviceNS + "Status");
                if (!string.IsNullOrEmpty(status))
                {
                    // Enum.Parse matches the status text ignoring case, so "accepted" maps like
                    // "Accepted". Text that names no member becomes None, and an empty status
                    // leaves the default untouched.
                    try
                    {
                        bestOffer.Status = (BestOfferStatusType)Enum.Parse(typeof(BestOfferStatusType), status, true);
                    }
                    catch
                    {
                        bestOffer.Status = BestOfferStatusType.None;
                    }
                }
                status = element.GetChildString(ns + "BestOfferCodeType");
                // Unlike Status, this parse runs without an emptiness check, so any value
                // Enum.Parse rejects ends as None.
                try
                {
                    bestOffer.OfferType = (BestOfferType)Enum.Parse(typeof(BestOfferType), status, true);
                }
                catch
                {
                    bestOffer.OfferType = BestOfferType.None;
                }

                bestOffer.Quantity = element.GetChildInteger(ns + "Quantity", bestOffer.Quantity);
                bestOffer.BuyerMessage = element.GetChildString(ns + "BuyerMessage", bestOffer.BuyerMessage);
                bestOffer.SellerMessage = element.GetChildString(ns + "SellerMessage", bestOffer.SellerMessage);
            }
            return bestOffer;
        }

        #endregion

        #region Response Methods

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            if (IsContentReady())
                ProcessResponse();
        }

        internal override void ProcessResponse()
        {
            // Descendants matches BestOffer elements at any depth under the content node, not only
            // direct children.
            IEnumerable<XElement> elements = contentNode.Descendants(serviceNS + "BestOffer");
            if(elements != null && elements.Count()>0)
            {
                var offers = new List<BestOffer>();
                BestOffer offer;
                foreach (XElement element in elements)
                {
                    if (element != null)
                    {
                        offer = ToBestOffer(element);
                        if (offer != null)
                            offers.Add(offer);
                    }
                }
                // The list is assigned only after the loop, so the property is replaced as a whole
                // rather than appended to.
                BestOffers = offers;
            }
        }
        #endregion Response Methods
    }
}
