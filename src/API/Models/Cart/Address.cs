/*
 * Holds a cart address. Only Name raises change notifications; changing any other field raises no
 * PropertyChanged event.
 */
using eBay.Common.Shared.Models;
using System.Text;

namespace eBay.Common.eBay.API.Models.Cart
{
        public class Address : BindableBase
        {
                private string _name;
                public string Name
                {
                        get { return _name; }
                        set
                        {
                                SetProperty(ref _name, value, "Name");
                        }
                }
                public string Street1 { get; set; }
                public string Street2 { get; set; }
                public string City { get; set; }
                public string StateOrProvince { get; set; }
                public string Country { get; set; }
                public string PostalCode { get; set; }
                public string AddressId { get; set; }
                public string AddressStatus { get; set; }

                /// <summary>
                /// Null parts append nothing, but their separators stay. City "Austin",
                /// StateOrProvince "TX", PostalCode "78701" and Country "US" give "Austin, TX 78701
                /// US".
                /// </summary>
                public string CityProvincePostalAndCountry
                        => new StringBuilder().Append(City).Append(", ").Append(StateOrProvince).Append(" ").Append(PostalCode).Append(" ").Append(Country).ToString();
        }
}
