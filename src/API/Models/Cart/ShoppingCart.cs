/*
 * Models a shopping cart as a tree. ShoppingCart holds one Group, an Address and a TotalSummary. A
 * Group holds its LineItems, seller, incentives and its own totals. Each LineItem holds quantity,
 * price, identifier, shipping choices, tax and payment method. LineItemIdentifier builds
 * "name=value" identifier strings, and LineItemInput pairs one with a requested quantity. Only
 * members routed through SetProperty notify listeners; the rest are plain fields or
 * auto-properties.
 */
using eBay.Common.Shared.Models;
using System.Collections.Generic;

namespace eBay.Common.eBay.API.Models.Cart
{
        public class ShoppingCart : BindableBase
        {
                Group _group;
                public Group Group
                {
                        get { return _group; }
                        set
                        {
                                SetProperty(ref _group, value, "Group");
                        }
                }

                Address _address;
                public Address Address
                {
                        get { return _address; }
                        set
                        {
                                SetProperty(ref _address, value, "Address");
                        }
                }

                TotalSummary _totalSummary;
                public TotalSummary TotalSummary
                {
                        get { return _totalSummary; }
                        set
                        {
                                SetProperty(ref _totalSummary, value, "TotalSummary");
                        }
                }

                /// <summary>
                /// CartIdentifier and Incentive are auto-properties and raise no change
                /// notification, unlike the three properties above.
                /// </summary>
                public string CartIdentifier { get; set; }
                public List<Incentive> Incentive { get; set; }
        }

        public class Group : BindableBase
        {

                /// <summary>
                /// Group mixes public fields with properties, and only LineItem notifies. It
                /// notifies when the list reference is replaced, not when items are added to the
                /// existing list.
                /// </summary>
                public string CartGroupIdentifier;

                private List<LineItem> _lineItem;
                public List<LineItem> LineItem
                {
                        get { return _lineItem; }
                        set
                        {
                                SetProperty(ref _lineItem, value, "LineItem");
                        }
                }

                public EbayUser Seller;
                public List<Incentive> Incentive { get; set; }
                public TotalSummary TotalSummary;
        }

        public class Incentive
        {
                public string IncentiveCode { get; set; }
        }

        public class LineItem : BindableBase
        {
                public string CartLineItemIdentifier;
                /// <summary>
                /// Quantity, Price, Tax and the other public fields here raise no notification when
                /// changed.
                /// </summary>
                public int Quantity;
                public AmountType Price;
                public LineItemIdentifier LineItemIdentifier;

                private List<ShippingService> _availableShippingService;
                public List<ShippingService> AvailableShippingService
                {
                        get { return _availableShippingService; }
                        set
                        {
                                SetProperty(ref _availableShippingService, value, "AvailableShippingService");
                        }
                }

                /// <summary>
                /// SelectedShippingService is a plain property, so choosing another option raises
                /// no notification, though replacing AvailableShippingService does.
                /// </summary>
                public ShippingService SelectedShippingService { get; set; }
                public Tax Tax;
                public PaymentMethod AvailablePaymentMethod;
                public string Title { get; set; }
                public List<Incentive> Incentive { get; set; }
        }

        public class LineItemIdentifier
        {
                public string Domain { get; set; }
                public string BaseIdentifier { get; set; }
                public string ExtendedIdentifier { get; set; }

                /// <summary>
                /// Leaves all three identifiers null.
                /// </summary>
                public LineItemIdentifier()
                {

                }

                /// <summary>
                /// BaseIdentifier always gets an "ItemId=" prefix; ExtendedIdentifier is set only
                /// when extendedId is non-null. itemId "111", extendedId "222" and name "Key" give
                /// "ItemId=111" and "Key=222". A null itemId gives just "ItemId=".
                /// </summary>
                public LineItemIdentifier(string domain, string itemId, string extendedId, string extendedIdentifierName)
                {
                        Domain = domain;
                        BaseIdentifier = "ItemId=" + itemId;
                        if (extendedId != null)
                        {
                                ExtendedIdentifier = extendedIdentifierName + "=" + extendedId;
                        }
                }

                /// <summary>
                /// Same as the four-argument form with no extended part, so ExtendedIdentifier
                /// stays null.
                /// </summary>
                public LineItemIdentifier(string domain, string itemId)
                {
                        Domain = domain;
                        BaseIdentifier = "ItemId=" + itemId;
                }
        }

        public class LineItemInput
        {
                public LineItemIdentifier LineItemIdentifier { get; set; }
                public int RequestedQuantity { get; set; }
        }

        public class Tax
        {
                public AmountType SalesTaxAmount;
                /// <summary>
                /// The tax rate is a plain double beside the amount; nothing here keeps
                /// SalesTaxAmount and SalesTaxPercent consistent.
                /// </summary>
                public double SalesTaxPercent;
                public bool ShippingIncludedInTax;
        }

        public class TotalSummary : BindableBase
        {
                /// <summary>
                /// Only Total raises a notification. The other subtotals are plain auto-properties,
                /// and nothing here sums them into Total.
                /// </summary>
                public AmountType PriceSubtotal { get; set; }
                public AmountType TaxSubtotal { get; set; }

                AmountType _total;
                public AmountType Total
                {
                        get { return _total; }
                        set
                        {
                                SetProperty(ref _total, value, "Total");
                        }
                }

                public AmountType ShippingSubtotal { get; set; }
                public AmountType SavingsAmount { get; set; }
                public AmountType IncentiveTotal { get; set; }
                public AmountType InsuranceSubtotal { get; set; }
                public AmountType AdjustmentsSubtotal { get; set; }
        }
}
