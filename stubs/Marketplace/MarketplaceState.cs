// Stand-in for the marketplace's data: users, their addresses and sessions, site countries,
// postal code rules, remote configuration and received tracking, loaded from marketplace.xml and
// changed by the calls that the server answers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Marketplace
{
    public class MarketplaceState
    {
        public class User
        {
            public XElement Data;
            public string Id;
            public string Password;
            public string Uid;
            public bool StoreOwner;
            public XElement Registration;
            /// <summary>Watched item ids, and ids taken off the won and lost lists.</summary>
            public HashSet<string> Watching = new HashSet<string>();
            public HashSet<string> HiddenWon = new HashSet<string>();
            public HashSet<string> HiddenLost = new HashSet<string>();
            /// <summary>Saved searches: id, name, emailMe and created attributes around the search request.</summary>
            public List<XElement> Searches = new List<XElement>();
            public List<XElement> Addresses;
        }

        /// <summary>One listing; Data holds its fields from the data file.</summary>
        public class Item
        {
            public XElement Data;
            public string Id { get { return (string)Data.Attribute("id"); } }
            public string Site { get { return (string)Data.Attribute("site"); } }
            public string Title { get { return (string)Data.Attribute("title"); } }
            public string Format { get { return (string)Data.Attribute("format"); } }
            public string Seller { get { return (string)Data.Attribute("seller"); } }
            public string Currency { get { return (string)Data.Attribute("currency"); } }
            public decimal Price { get { return (decimal)Data.Attribute("price"); } set { Data.SetAttributeValue("price", value); } }
            public decimal Shipping { get { return (decimal)Data.Attribute("shipping"); } }
            public int Bids { get { return (int?)Data.Attribute("bids") ?? 0; } set { Data.SetAttributeValue("bids", value); } }
            public DateTime Start;
            public DateTime End;
            public bool Flag(string name) { return (bool?)Data.Attribute(name) ?? false; }
            public string this[string name] { get { return (string)Data.Attribute(name); } }
        }

        public List<Item> Items { get; private set; }

        /// <summary>A bid, a best offer or a purchase (transaction) on an item.</summary>
        public class Deal
        {
            public string Id;
            public Item Item;
            public User Buyer;
            public decimal Amount;
            public int Quantity;
            public string Status;
            public string Message;
            public DateTime Time;
        }

        public List<Deal> Bids { get; private set; }
        public List<Deal> Offers { get; private set; }
        public List<Deal> Transactions { get; private set; }

        /// <summary>A checkout cart: one line of one item, its address and chosen shipping.</summary>
        public class Cart
        {
            public string Id;
            public User Buyer;
            public Item Item;
            public int Quantity;
            public XElement Address;
            public string Shipping;
        }

        public Dictionary<string, Cart> Carts { get; private set; } = new Dictionary<string, Cart>();

        /// <summary>Whether the payment stand-in takes payments; it answers unpaid until a test sets this.</summary>
        public bool PaymentsAuthorized { get; set; }

        /// <summary>Each user's device registrations: device token to active flag and preferences.</summary>
        public Dictionary<Tuple<string, string>, XElement> Devices { get; private set; } = new Dictionary<Tuple<string, string>, XElement>();
        private int _lastId = 1000;

        public string NextId(string prefix)
        {
            return prefix + (++_lastId);
        }

        /// <summary>The highest bid on the item, or null.</summary>
        public Deal HighBid(Item item)
        {
            return Bids.Where(b => b.Item == item).OrderByDescending(b => b.Amount).ThenBy(b => b.Time).FirstOrDefault();
        }

        /// <summary>Gives each auction that has ended with a bid, and has no sale yet, the high bidder's sale.</summary>
        public void SettleEndedAuctions(DateTime now)
        {
            foreach (Item item in Items.Where(i => i.End <= now && HighBid(i) != null && !Transactions.Any(t => t.Item == i)))
                Transactions.Add(new Deal { Id = NextId("T"), Item = item, Buyer = HighBid(item).Buyer, Amount = item.Price, Quantity = 1, Time = item.End });
        }

        public Dictionary<string, User> Users { get; private set; }
        public Dictionary<string, User> Tokens { get; private set; }
        /// <summary>Site global id to country code.</summary>
        public Dictionary<string, string> SiteCountries { get; private set; }
        /// <summary>The sites: name and number (as in feed URLs), global id and country.</summary>
        public List<XElement> Sites { get; private set; }
        /// <summary>How often each site's keywords were searched.</summary>
        public Dictionary<Tuple<string, string>, int> Searches { get; private set; }
        public List<XElement> Deals { get; private set; }
        public List<XElement> ShippingServices { get; private set; }
        public Dictionary<string, Regex> PostalCodes { get; private set; }
        public XElement Configuration { get; private set; }
        public TimeSpan ClockOffset { get; private set; }
        /// <summary>Tracking sessions received, newest last; each device's rover cookie.</summary>
        public List<XElement> TrackingSessions { get; private set; }
        public Dictionary<string, string> RoverCookies { get; private set; }

        public MarketplaceState(string dataFile)
        {
            XElement data = XElement.Load(dataFile);
            ClockOffset = TimeSpan.FromMinutes((double)data.Attribute("clockOffsetMinutes"));
            Users = data.Elements("user").Select(u => new User
            {
                Data = u,
                Id = (string)u.Attribute("id"),
                Password = (string)u.Attribute("password"),
                Uid = (string)u.Attribute("uid"),
                StoreOwner = (bool?)u.Attribute("storeOwner") ?? false,
                Registration = u.Element("registration"),
                Addresses = u.Elements("address").ToList()
            }).ToDictionary(u => u.Id.ToLowerInvariant());
            SiteCountries = data.Elements("site").ToDictionary(s => (string)s.Attribute("globalId"), s => (string)s.Attribute("country"));
            Sites = data.Elements("site").ToList();
            Searches = data.Elements("search").ToDictionary(s => Tuple.Create((string)s.Attribute("site"), (string)s.Attribute("keywords")), s => (int)s.Attribute("count"));
            Deals = data.Elements("deal").ToList();
            ShippingServices = data.Elements("shippingService").ToList();
            PostalCodes = data.Elements("postalCode").ToDictionary(p => (string)p.Attribute("country"), p => new Regex((string)p.Attribute("pattern")));
            Configuration = data.Element("configuration");
            DateTime started = DateTime.UtcNow + ClockOffset;
            Items = data.Elements("item").Select(i => new Item
            {
                Data = i,
                Start = started.AddHours((double)i.Attribute("start")),
                End = started.AddHours((double)i.Attribute("end"))
            }).ToList();
            Tokens = new Dictionary<string, User>();
            Bids = data.Elements("bid").Select(b => new Deal
            {
                Id = NextId("BID"), Item = FindItem((string)b.Attribute("item")), Buyer = Users[(string)b.Attribute("user")],
                Amount = (decimal)b.Attribute("amount"), Quantity = 1, Time = started
            }).ToList();
            Offers = new List<Deal>();
            Transactions = new List<Deal>();
            TrackingSessions = new List<XElement>();
            RoverCookies = new Dictionary<string, string>();
        }

        /// <summary>Opens a session for the user and gives its token.</summary>
        public string IssueToken(User user)
        {
            string token = "tk-" + Guid.NewGuid().ToString("N");
            Tokens[token] = user;
            return token;
        }

        public User UserOfToken(string token)
        {
            User user;
            return token != null && Tokens.TryGetValue(token, out user) ? user : null;
        }

        /// <summary>The global id of the site whose attribute has that value, or null.</summary>
        public string SiteGlobalId(string attribute, string value)
        {
            XElement site = Sites.FirstOrDefault(s => (string)s.Attribute(attribute) == value);
            return site == null ? null : (string)site.Attribute("globalId");
        }

        public Item FindItem(string id)
        {
            return Items.FirstOrDefault(i => i.Id == id);
        }

        public bool IsPostalCodeOf(string country, string postalCode)
        {
            Regex pattern;
            return country != null && postalCode != null && PostalCodes.TryGetValue(country, out pattern) && pattern.IsMatch(postalCode);
        }
    }
}
