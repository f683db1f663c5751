// Stand-in for the marketplace's feeds (GET): the search autocomplete script and the deal feed,
// both made from the items of the site that the URL names.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Marketplace
{
    public partial class MarketplaceServer
    {
        public static readonly XNamespace Anywhere = "http://anywhere.ebay.com";

        /// <summary>
        /// /autocomplete/{site id}/{version}/c/h/a/r.js: the titles of the site's active items
        /// that have a word starting with the prefix, from that word on, as the autofill script.
        /// </summary>
        private Reply Autocomplete(string[] path)
        {
            string site = State.SiteGlobalId("number", path[1]);
            string prefix = string.Concat(path.Skip(3)).Replace(".js", "");
            var suggestions = State.Items.Where(i => i.Site == site && i.End > Now)
                .Select(i => i.Title.ToLowerInvariant().Split(' '))
                .Select(w => string.Join(" ", w.SkipWhile(x => !x.StartsWith(prefix)).Take(3)))
                .Where(s => s.Length > 0).Distinct().OrderBy(s => s).ToList();
            string json = string.Format("{{\"sug\":[{0}],\"prd\":[]}}", string.Join(",", suggestions.Select(s => "\"" + s + "\"")));
            return new Reply { Text = string.Format("AutoFill._do({0},\"{1}\",true);", json, prefix), ContentType = "text/javascript" };
        }

        /// <summary>/deals/{site name}.xml: the site's deals, by section, priced from the items.</summary>
        private Reply DealFeed(string[] path)
        {
            string site = State.SiteGlobalId("name", path[1].Replace(".xml", ""));
            if (site == null)
                return new Reply { Status = 404, Text = "No such feed" };
            var deals = State.Deals.Select(d => new { Deal = d, Item = State.FindItem((string)d.Attribute("item")) })
                .Where(d => d.Item.Site == site && d.Item.End > Now);
            return new Reply
            {
                Xml = new XElement(Anywhere + "Deals", new XElement(Anywhere + "Initiative",
                    deals.GroupBy(d => (string)d.Deal.Attribute("section")).Select(section => new XElement(Anywhere + "InitiativeSection",
                        new XAttribute("SectionID", section.Key), new XAttribute("DisplayTitle", "Deals " + section.Key),
                        section.GroupBy(d => (string)d.Deal.Attribute("subTitle") ?? "").Select(group => new XElement(Anywhere + "Items",
                            group.Key == "" ? null : new XAttribute("SubTitle", group.Key),
                            group.Select(d => DealItem(d.Item, (decimal)d.Deal.Attribute("rrp")))))))))
            };
        }

        /// <summary>/dealblast: the daily deal with the biggest saving.</summary>
        private Reply DealBlast()
        {
            var best = State.Deals.Where(d => (string)d.Attribute("section") == "0")
                .Select(d => new { Item = State.FindItem((string)d.Attribute("item")), Rrp = (decimal)d.Attribute("rrp") })
                .Where(d => d.Item.End > Now).OrderByDescending(d => (d.Rrp - d.Item.Price) / d.Rrp).First();
            return new Reply
            {
                Xml = new XElement("DealBlast", new XElement("Item",
                    new XElement("ItemId", best.Item.Id),
                    new XElement("IsDealBlast", "true"),
                    new XElement("Title", best.Item.Title),
                    new XElement("Picture175Url", "http://127.0.0.1/pictures/" + best.Item.Id + "/175.jpg"),
                    new XElement("SavingsRate", Math.Round((best.Rrp - best.Item.Price) / best.Rrp * 100) + "%"),
                    new XElement("MSRP", Money(best.Rrp)),
                    new XElement("ConvertedCurrentPrice", Money(best.Item.Price))))
            };
        }

        /// <summary>/dealfinder?categoryId=&amp;maxResults=: deals under that top category, best saving first.</summary>
        private Reply DealFinder(System.Collections.Specialized.NameValueCollection query)
        {
            var deals = State.Deals.Select(d => new { Item = State.FindItem((string)d.Attribute("item")), Rrp = (decimal)d.Attribute("rrp") })
                .Where(d => d.Item.End > Now && d.Item["topCategory"] == query["categoryId"])
                .Select(d => new { d.Item, d.Rrp, Off = Math.Round((d.Rrp - d.Item.Price) / d.Rrp * 100) })
                .OrderByDescending(d => d.Off).Take(int.Parse(query["maxResults"] ?? "20"));
            return new Reply
            {
                Xml = new XElement("DealFinder", new XElement("Items", deals.Select(d => new XElement("Item",
                    new XElement("ItemID", d.Item.Id),
                    new XElement("GalleryURL", "http://127.0.0.1/pictures/" + d.Item.Id + "/small.jpg"),
                    new XElement("CurrentPrice", Money(d.Item.Price)),
                    new XElement("ItemName", d.Item.Title),
                    new XElement("TopRatedSeller", d.Item.Flag("topRated") ? "true" : "false"),
                    new XElement("ShippingServiceCost", Money(d.Item.Shipping)),
                    new XElement("HasFreeShipping", d.Item.Shipping == 0 ? "true" : "false"),
                    new XElement("PositiveFeedbackPercent", (string)State.Users[d.Item.Seller].Data.Attribute("feedbackPercent")),
                    new XElement("Quantity", d.Item["quantity"]),
                    new XElement("PercentOff", d.Off),
                    new XElement("ProductTitle", d.Item.Title),
                    new XElement("ProductImageURL", "http://127.0.0.1/pictures/" + d.Item.Id + "/large.jpg"),
                    new XElement("Merchant", d.Item.Seller),
                    new XElement("MerchantPrice", Money(d.Rrp)),
                    new XElement("Score", d.Off)))))
            };
        }

        private XElement DealItem(MarketplaceState.Item item, decimal rrp)
        {
            return new XElement(Anywhere + "Item", new XAttribute("ItemID", item.Id),
                new XElement(Anywhere + "ItemDetails",
                    new XElement(Anywhere + "PictureURL", "http://127.0.0.1/pictures/" + item.Id + "/large.jpg"),
                    new XElement(Anywhere + "GalleryURL", "http://127.0.0.1/pictures/" + item.Id + "/small.jpg"),
                    new XElement(Anywhere + "Title", item.Title),
                    new XElement(Anywhere + "ConvertedCurrentPrice", new XAttribute("currencyId", item.Currency), Money(item.Price)),
                    new XElement(Anywhere + "RRP", new XAttribute("currencyId", item.Currency), Money(rrp)),
                    new XElement(Anywhere + "ShippingPrice", new XAttribute("currencyId", item.Currency), Money(item.Shipping))),
                new XElement(Anywhere + "ItemMetaData",
                    new XElement(Anywhere + "Quantity", item["quantity"]),
                    new XElement(Anywhere + "FreeShipping", item.Shipping == 0 ? "true" : "false"),
                    new XElement(Anywhere + "SavingsRate", (int)Math.Round((rrp - item.Price) / rrp * 100))));
        }
    }
}
