/*
 * Turns the deals feed XML into lists of DealSection. After base setup, SetupFromResponse looks
 * for Initiative under the content node, marks the reply successful and walks each
 * InitiativeSection. ParseDealSections turns every Items child into one section and pulls its
 * deals through ParseDeals, which caps the count and calls ParseDeal per Item. ParseDeal copies
 * images, title, prices, quantity and shipping, and derives whichever of MSRP or savings rate the
 * feed leaves out.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Deals;
using eBay.Common.eBay.API.Support;
using System.Linq;
using System;

namespace eBay.Common.eBay.API.Services.Deals
{
    public class DealFeedResponse : XmlApiResponse
    {
        /// <summary>
        /// Stays null when the reply has no Initiative element.
        /// </summary>
        public List<DealSection> DealSections{get; set;}

        public DealFeedResponse() : base("http://anywhere.ebay.com")
        {
        }

        public override string ErrorCodeDescription()
        {
            return base.ErrorCodeDescription("D");
        }

        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            if (IsContentReady()) { return; }

            //NOTE: Ack has to be returned from soap header, so not check it here

            var initiativeElement = contentNode.Element(serviceNS + "Initiative");
            if (initiativeElement == null) { return; }

            var sections = initiativeElement.Elements(serviceNS + "InitiativeSection");
            if (sections == null) { return; }

            // Reaching here sets Success even when there are no sections, leaving DealSections
            // empty.
            Ack = "Success";
            DealSections = new List<DealSection>();

            foreach (var section in sections)
            {
                ParseDealSections(section);
            }
        }

        private void ParseDealSections(XElement xml)
        {
            //Deal ID
            var idAttr = xml.Attribute("SectionID");
            // A section without SectionID contributes nothing, not even an empty section.
            if (idAttr == null) { return; }
            var id = idAttr.Value;

           
            //Get items
            var items = xml.Elements(serviceNS + "Items");
            // Each Items child becomes its own DealSection sharing the section's id, so one
            // InitiativeSection can yield several sections.
            foreach (var item in items)
            {
                //title
                var titleAttr = xml.Attribute("DisplayTitle");
                // The title starts as the section's DisplayTitle, or the placeholder __dummy__
                // when that is absent. An Items SubTitle replaces either: DisplayTitle Top with
                // SubTitle Phones gives Phones.
                var title = titleAttr == null ? "__dummy__" : titleAttr.Value;
                //subTitle
                var subTitleAttr = item.Attribute("SubTitle");
                title = subTitleAttr == null ? title : subTitleAttr.Value;

                
                var ds = new DealSection(id, title);

                //Get one or more deals, multiSKU means multiple Item group
                if (item.Element(serviceNS + "MultiSKU") != null)
                {
                    //Multiple Item,only get first item
                    var multiItems = item.Elements(serviceNS + "MultiSKU");
                    // At most one Item is taken from each MultiSKU group, so three groups give at
                    // most three deals.
                    foreach (var multiItem in multiItems)
                    {
                        var dlist = ParseDeals(multiItem, 1);
                        if (dlist != null)
                        {
                            foreach (var i in dlist)
                            {
                                ds.Add(i);
                            }
                        }
                    }

                    // The section is added even when no deal was parsed, in this branch and the
                    // next.
                    DealSections.Add(ds);
                }
                else
                {
                    //only Item, get all deals within one Item
                    if (item.Element(serviceNS + "Item") != null)
                    {
                        // Without MultiSKU, up to 50 Item children of this Items element are
                        // parsed.
                        var dlist = ParseDeals(item, 50);
                        if (dlist != null)
                        {
                            foreach (var i in dlist)
                            {
                                ds.Add(i);
                            }
                        }
                    }

                    DealSections.Add(ds);
                }
            }

        }

        /// <summary>
        /// Collects the first deal of each MultiSKU child into one flat list; the list is empty
        /// when there are none.
        /// </summary>
        private List<DealItem> ParseMultiSKU(XElement xml)
        {
            //seems every InitiativeSection has only one MultiSKU, just to make sure, use while loop
            var multiSKUs = xml.Elements(serviceNS + "MultiSKU");
            var deals = new List<DealItem>();

            foreach (var sku in multiSKUs)
            {
                var dList = ParseDeals(sku, 1);

                if (dList != null && dList.Count > 0)
                {
                    foreach (var d in dList)
                    {
                        deals.Add(d);
                    }
                }
            }

            return deals;
        }

        /// <summary>
        /// Returns a list, never null, of at most inLimit deals. The limit counts parsed deals, so
        /// an Item that ParseDeal rejects does not use up a slot.
        /// </summary>
        private List<DealItem> ParseDeals(XElement xml, int inLimit)
        {
            var items = xml.Elements(serviceNS + "Item");
            var deals = new List<DealItem>();

            foreach (var item in items)
            {
                if (deals.Count >= inLimit) { break; }

                var d = ParseDeal(item);
                if (d != null) { deals.Add(d); }
            }

            return deals;
        }

        /// <summary>
        /// Builds one DealItem, or returns null when the element, its ItemID attribute, ItemDetails
        /// or ItemMetaData is missing.
        /// </summary>
        private DealItem ParseDeal(XElement element)
        {
            if (element == null) { return null; }

            //ID
            var idAttr = element.Attribute("ItemID");
            if (idAttr == null) { return null; }

            //Info Detail Contents, mostly related with account
            var detailsNode = element.Element(serviceNS + "ItemDetails");
            if (detailsNode == null) { return null; }

            var metadataNode = element.Element(serviceNS + "ItemMetaData");
            if (metadataNode == null) { return null; }

            var deal = new DealItem(ItemOriginType.Deals);
            deal.ItemId = idAttr.Value;

            //images
            deal.SearchImage = detailsNode.GetChildString(serviceNS + "PictureURL");
            deal.ThumbImage = detailsNode.GetChildString(serviceNS + "GalleryURL");

            //title
            deal.Title = detailsNode.GetChildString(serviceNS + "Title");

            //Price
            deal.CurrentPrice = detailsNode.Element(serviceNS + "ConvertedCurrentPrice").ToAmountType();
            deal.MSRP = detailsNode.Element(serviceNS + "RRP").ToAmountType();
            deal.ShippingCost = detailsNode.Element(serviceNS + "ShippingPrice").ToAmountType();

            //Quantity
            int savingsRate = 0;
            // -1 is passed as the default when Quantity is absent.
            deal.QuantityAvailable = metadataNode.GetChildInteger(serviceNS + "Quantity", -1);
            deal.HasFreeShipping = metadataNode.GetChildBool(serviceNS + "FreeShipping");

            savingsRate = metadataNode.GetChildInteger(serviceNS + "SavingsRate", savingsRate);
            // A positive rate is shown with a percent sign, so 30 becomes 30%; zero or a negative
            // rate leaves SavingsRate unset here.
            if (savingsRate > 0)
            {
                deal.SavingsRate = string.Format("{0}%", savingsRate);
            }

            // Make our best attempt to get an MSRP, if one doesn't already exist.
            if (deal.MSRP == null && savingsRate != 0 && deal.CurrentPrice != null)
            {
                // Savings rate: 1 / (1 - .49) --> 1 / .51 --> 1.96078431 = Arbitrary modifier value.
                var modifier = 1d / (1d - savingsRate / 100d);
                // Example: rate 49 and price 51.00 give modifier 1 / 0.51, about 1.9608, so MSRP
                // is about 100.00 in the price's currency.
                var currentPrice = deal.CurrentPrice.Value;
                deal.MSRP = new AmountType(currentPrice * modifier, deal.CurrentPrice.CurrencyID);
            }

            // Build the SavingsRate(String) from the MSRP(Double) if eBay didn't provide one. This happens often.
            if (savingsRate == 0 && deal.MSRP != null && deal.CurrentPrice != null)
            {
                // Example: MSRP 80 and price 60 give (20 / 80) * 100 = 25, stored as 25 without a
                // percent sign. A price above MSRP gives a negative rate, which is dropped.
                int rate = (int)Math.Round((deal.MSRP.Value - deal.CurrentPrice.Value) / deal.MSRP.Value * 100);
                if (rate > 0)
                    deal.SavingsRate = string.Format("{0}", rate);
            }

            return deal;
        }
    }
}
