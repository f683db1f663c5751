/*
 * Holds a business seller's contact, address, legal and VAT details as plain settable properties;
 * VATNumber is the only derived value.
 */
using System;

namespace eBay.Common.eBay.API.Models
{
        public class BusinessSeller
        {
                public string AdditionalContactInformation { get; set; }

                public string CompanyName { get; set; }

                public string OwnerName { get; set; }

                // Contact information
                public string Phone { get; set; }

                public string Street1 { get; set; }

                public string Street2 { get; set; }

                public string City { get; set; }

                public string PostalCode { get; set; }

                public string StateProvince { get; set; }

                public string Country { get; set; }

                public string Email { get; set; }

                public string Fax { get; set; }

                public string LegalInvoice { get; set; }

                public string TermsAndConditions { get; set; }

                public string ReturnPolicy { get; set; }

                public string TradeRegistrationNumber { get; set; }

                public string VATId { get; set; }

                public string VATSite { get; set; }

                public double VATPercent { get; set; }

                /// <summary>
                /// Joins VATId and VATSite with a space when both are non-empty, so "123456" and
                /// "DE" give "123456 DE". Otherwise it returns VATId unchanged, which may itself be
                /// null or empty. VATPercent plays no part.
                /// </summary>
                public string VATNumber =>
                                !String.IsNullOrEmpty(VATId) && !String.IsNullOrEmpty(VATSite) ? $"{VATId} {VATSite}" : VATId;
        }
}
