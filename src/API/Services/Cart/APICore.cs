/*
 * Builds SOAP 1.2 request bodies for a cart service and turns its XML replies into cart model
 * objects. Each request class sets an operation name and a response type in its constructor. In
 * BuildRequest it wraps its fields in an element named after the operation plus "Request" and
 * appends that element to the SOAP body, using the shared node builders of the request base class.
 * Each response class overrides SetupFromResponse: it checks IsSuccessOrWarning and then either
 * walks the reply through the FromNode parsers or collects operationErrors into OperationErrors.
 * Every element name comes from CartConstants, so both directions depend on those strings.
 */
using System.Xml.Linq;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Cart;
using eBay.Common.eBay.API.Support;
using System;
using System.Collections.Generic;
using System.Globalization;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.DataManagers;

namespace eBay.Common.eBay.API.Services.Cart
{
    /// <summary>
    /// Base class for cart service requests; builds the XML nodes shared by the cart operations.
    /// </summary>
    /// 
    #region EBayCartRequest
    public class EBayCartRequest : EbaySoaRequest
    {
        /// <summary>
        /// The string handed to the base constructor is the same one the cart response base passes
        /// to its own base, so requests and replies are built from the same value.
        /// </summary>
        public EBayCartRequest() : base("http://www.shop.example/marketplace/checkout/v1/services") // make request
        {
            // Every cart operation goes out as SOAP 1.2 under the service name CartService;
            // subclasses only add the operation name and response type.
            this.soaMessageProtocol = "SOAP12";
            this.soaServiceName = "CartService";

            // The IAF token is attached only if a user is signed in when the request is
            // constructed. A sign-in that happens after construction is not picked up.
            if (SignedInUserManager.Instance.IsSignedIn)
            {
                this.iafTokenRef = EbaySettings.Instance.UserAuthTokenIaf;
                this.requiresIAFTokenRef = true;
            }
        }

        /// <summary>
        /// The endpoint is read from settings each time it is asked for, not taken from the
        /// constructor string.
        /// </summary>
        internal override String ApiUrl()
        {
            return EbaySettings.Instance.CartServicesUrl;
        }
        #region Parse from Object to XML
        /// <summary>
        /// Produces lineItemInput holding the identifier element followed by requestedQuantity.
        /// Because the quantity is an int it is never null, so it is always written; for example, 0
        /// becomes &lt;requestedQuantity&gt;0&lt;/requestedQuantity&gt;.
        /// </summary>
        protected XElement LineItemInputToNode(LineItemInput input)
        {
            string serviceNamespace = _serviceNS.ToString();
            var lineItemInput = new XElement(XName.Get(CartConstants.kLineItemInput, serviceNamespace));
            lineItemInput.Add(LineItemIdentifierToNode(input.LineItemIdentifier));
            lineItemInput.Add(SimpleValueToNode<int>(CartConstants.kRequestedQuantity, input.RequestedQuantity));

            return lineItemInput;
        }

        protected XElement LineItemIdentifierToNode(LineItemIdentifier identifier)
        {
            string serviceNamespace = _serviceNS.ToString();

            // Domain and BaseIdentifier are always written, and XElement.Value throws
            // ArgumentNullException on null, so both must be set. extendedIdentifier is emitted
            // only when it is non-null.
            var lineItemIdentifier = new XElement(XName.Get(CartConstants.kLineItemIdentifier, serviceNamespace));
            XElement domain = new XElement(XName.Get(CartConstants.kDomain, serviceNamespace));
            domain.Value = identifier.Domain;
            lineItemIdentifier.Add(domain);

            XElement baseIdentifier = new XElement(XName.Get(CartConstants.kBaseIdentifier, serviceNamespace));
            baseIdentifier.Value = identifier.BaseIdentifier;
            lineItemIdentifier.Add(baseIdentifier);

            if (identifier.ExtendedIdentifier != null)
            {
                XElement extendedIdentifier = new XElement(XName.Get(CartConstants.kExtendedIdentifier, serviceNamespace));
                extendedIdentifier.Value = identifier.ExtendedIdentifier;
                lineItemIdentifier.Add(extendedIdentifier);
            }

            return lineItemIdentifier;
        }

        /// <summary>
        /// Returns null for a null value. XContainer.Add ignores null content, so callers can pass
        /// optional fields straight to Add and an absent value produces no element. An empty string
        /// still produces an empty element.
        /// </summary>
        protected XElement SimpleValueToNode<T>(string nodeName, T value)
        {
            string serviceNamespace = _serviceNS.ToString();
            XElement xvalue = new XElement(XName.Get(nodeName, serviceNamespace));
            if (xvalue != null && value != null)
            {
                xvalue.Value = value.ToString();
                return xvalue;
            }
            return null;
        }

        /// <summary>
        /// Each field goes through SimpleValueToNode, so null fields are left out and the rest keep
        /// this order. nodeName lets the same layout serve as billingAddress. The address itself
        /// must not be null, because its properties are read directly.
        /// </summary>
        public XElement AddressToNode(Address address, string nameSpace, string nodeName = CartConstants.kAddress)
        {
            var xaddress = new XElement(XName.Get(nodeName, nameSpace));
            xaddress.Add(SimpleValueToNode<string>("name", address.Name));
            xaddress.Add(SimpleValueToNode<string>("street1", address.Street1));
            xaddress.Add(SimpleValueToNode<string>("street2", address.Street2));
            xaddress.Add(SimpleValueToNode<string>("city", address.City));
            xaddress.Add(SimpleValueToNode<string>("stateOrProvince", address.StateOrProvince));
            xaddress.Add(SimpleValueToNode<string>("country", address.Country));
            xaddress.Add(SimpleValueToNode<string>("postalCode", address.PostalCode));

            return xaddress;
        }

        public static XElement ParameterToNode(NameValue<string> parameter, string nameSpace)
        {
            XElement elem = new XElement(XName.Get(CartConstants.kParameter, nameSpace));
            elem.SetAttributeValue(XName.Get("name"), parameter.Name);
            elem.Value = parameter.Value;
            return elem;
        }
        #endregion

    }
    #endregion EBayCartRequest

    #region CreateCartRequest
    /// <summary>
    /// Create a cart with an initial item
    /// </summary>
    /// 
    public class CreateCartRequest : EBayCartRequest
    {

        /// <summary>
        /// Must be set before BuildRequest runs, because LineItemInputToNode reads it directly; the
        /// minimal constructor leaves it null.
        /// </summary>
        public LineItemInput LineItemInput;

        /// <summary>
        /// Minimal constructor
        /// </summary>
        public CreateCartRequest()
            : base()
        {
            // soaOperationName also names the body element, so "createCart" produces
            // createCartRequest.
            this.soaOperationName = "createCart";
            this.ResponseClass = typeof(CreateCartResponse);
        }

        /// <summary>
        /// implied constructor
        /// </summary>
        public CreateCartRequest(String domain, string itemId, string extendedIdentifier, int requestedQuantity, 
            string extendedIdentifierName = "TransactionId")
            : this()
        {
            this.LineItemInput = new LineItemInput();
            // The extended identifier's name defaults to "TransactionId" when the caller passes
            // none.
            this.LineItemInput.LineItemIdentifier = new LineItemIdentifier(domain, itemId, extendedIdentifier, extendedIdentifierName);
            this.LineItemInput.RequestedQuantity = requestedQuantity;
        }

        internal override void BuildRequest()
        {
            // base.BuildRequest runs first; the operation element is then appended to
            // _soapBodyNode.
            base.BuildRequest();
            string serviceNamespace = _serviceNS.ToString();
            var addItemRequest = new XElement(XName.Get(soaOperationName + "Request", serviceNamespace));

            addItemRequest.Add(LineItemInputToNode(this.LineItemInput));
            _soapBodyNode.Add(addItemRequest);
        }
    }
    #endregion CreateCartRequest

    #region EbayCartResponse
    public class EbayCartResponse : EbaySoaResponse
    {
        /// <summary>
        /// Filled only by the failure branch of a subclass, and only when the reply has an
        /// operationErrors element. It stays null on success.
        /// </summary>
        public List<ApiError> OperationErrors;

        public EbayCartResponse():base("http://www.shop.example/marketplace/checkout/v1/services")
            {
        }

        /// <summary>
        /// Error nodes are parsed by the base class's ProcessErrorNode_Flavor1.
        /// </summary>
        internal override ApiError ProcessErrorNode(XElement node)
        {
            return ProcessErrorNode_Flavor1(node);
        }

        public override string ErrorCodeDescription()
        {
            // "CART" is the domain label passed to the base ErrorCodeDescription.
            return ErrorCodeDescription("CART");
        }



        #region FromXML

        #region CartFromNode
        /// <summary>
        /// cartIdentifier, group and totalSummary are required. If any one is missing, a
        /// NullReferenceException follows: here when Value is read, or inside GroupFromNode or
        /// TotalSummaryFromNode. Only address is optional, and Address stays null when it is
        /// absent.
        /// </summary>
        public ShoppingCart CartFromNode(XElement cartNode)
        {
            string serviceNamespace = serviceNS.ToString();

            ShoppingCart result = new ShoppingCart();

            XElement cartIdentifierNode = cartNode.Element(XName.Get(CartConstants.kCartIdentifier, serviceNamespace));
            result.CartIdentifier = cartIdentifierNode.Value;

            // Mandatory in cartnode
            XElement groupNode = cartNode.Element(XName.Get(CartConstants.kGroup, serviceNamespace));
            result.Group = GroupFromNode(groupNode);

            XElement addressNode = cartNode.Element(XName.Get(CartConstants.kAddress, serviceNamespace));
            if (addressNode != null)
            {
                result.Address = AddressFromNode(addressNode, serviceNamespace);
            }

            result.TotalSummary = TotalSummaryFromNode(GetNode(cartNode, CartConstants.kTotalSummary));

            return result;
        }
        #endregion

        #region AddressFromNode
        /// <summary>
        /// Every field is optional; a missing one is left null.
        /// </summary>
        public Address AddressFromNode(XElement addressNode, string nameSpace)
        {
            // Unlike the other parsers, this one takes the namespace as a parameter instead of
            // reading serviceNS. Each field passes null as the GetChildString default.
            return new Address()
            {
                Name = addressNode.GetChildString(XName.Get("name", nameSpace), null),
                Street1 = addressNode.GetChildString(XName.Get("street1", nameSpace), null),
                Street2 = addressNode.GetChildString(XName.Get("street2", nameSpace), null),
                City = addressNode.GetChildString(XName.Get("city", nameSpace), null),
                StateOrProvince = addressNode.GetChildString(XName.Get("stateOrProvince", nameSpace), null),
                Country = addressNode.GetChildString(XName.Get("country", nameSpace), null),
                PostalCode = addressNode.GetChildString(XName.Get("postalCode", nameSpace), null)
            };
        }
        #endregion

        #region GroupFromNode
        /// <summary>
        /// cartGroupIdentifier and totalSummary must be present. LineItem stays null, not an empty
        /// list, when the group has no lineItem children, so readers must check for null.
        /// </summary>
        public Group GroupFromNode(XElement groupNode)
        {
            string serviceNamespace = serviceNS.ToString();
            Group result = new Group();

            XElement idNode = GetNode(groupNode, CartConstants.kCartGroupIdentifier);
            result.CartGroupIdentifier = idNode.Value;

            IEnumerable<XElement> lineItemNodes = groupNode.Elements(XName.Get(CartConstants.kLineItem, serviceNamespace));
            foreach (XElement lineitem in lineItemNodes)
            {
                if (result.LineItem == null)
                {
                    result.LineItem = new List<LineItem>();
                }
                result.LineItem.Add(LineItemFromNode(lineitem));
            }

            result.Seller = UserFromNode(GetNode(groupNode, CartConstants.kSeller));

            result.TotalSummary = TotalSummaryFromNode(GetNode(groupNode, CartConstants.kTotalSummary));

            return result;
        }
        #endregion

        #region TotalSummaryFromNode
        /// <summary>
        /// Each amount goes through AmountFromNode, so a missing child leaves that property null.
        /// The totalSummary node itself must exist, because GetNode reads from it. IncentiveTotal
        /// is read from kIncentiveSubtotal, whose text is "incentiveTotal".
        /// </summary>
        public TotalSummary TotalSummaryFromNode(XElement totalSummaryNode)
        {

            return new TotalSummary()
            {
                PriceSubtotal = AmountFromNode(GetNode(totalSummaryNode, CartConstants.kPriceSubtotal)),
                TaxSubtotal = AmountFromNode(GetNode(totalSummaryNode, CartConstants.kTaxSubtotal)),
                Total = AmountFromNode(GetNode(totalSummaryNode, CartConstants.kTotal)),
                ShippingSubtotal = AmountFromNode(GetNode(totalSummaryNode, CartConstants.kShippingSubtotal)),
                SavingsAmount = AmountFromNode(GetNode(totalSummaryNode, CartConstants.kSavingsAmount)),
                InsuranceSubtotal = AmountFromNode(GetNode(totalSummaryNode, CartConstants.kInsuranceSubtotal)),
                AdjustmentsSubtotal = AmountFromNode(GetNode(totalSummaryNode, CartConstants.kAdjustmentsSubtotal)),
                IncentiveTotal = AmountFromNode(GetNode(totalSummaryNode, CartConstants.kIncentiveSubtotal))
            };
        }
        #endregion

        #region LineItemFromNode
        /// <summary>
        /// cartLineItemIdentifier and title must be present. Quantity passes -1 as
        /// GetChildInteger's default. AvailableShippingService stays null when no such children
        /// exist. selectedShippingService and tax are optional and stay null when absent.
        /// </summary>
        public LineItem LineItemFromNode(XElement lineItemNode)
        {
            string serviceNamespace = serviceNS.ToString();
            LineItem result = new LineItem();

            XElement idNode = GetNode(lineItemNode, CartConstants.kCartLineItemIdentifier);
            result.CartLineItemIdentifier = idNode.Value;

            // Mandatory in a line item
            XElement titleNode = GetNode(lineItemNode, CartConstants.kTitle);
            result.Title = titleNode.Value;

            // Mandatory in a line item
            result.Quantity = lineItemNode.GetChildInteger(XName.Get(CartConstants.kQuantity, serviceNamespace), -1);

            result.Price = AmountFromNode(GetNode(lineItemNode, CartConstants.kPrice));

            IEnumerable<XElement> availableServiceNodes = lineItemNode.Elements(XName.Get(CartConstants.kAvailableShippingService, serviceNamespace));
            foreach (XElement shippingOption in availableServiceNodes)
            {
                ShippingService service = ShippingServiceFromNode(shippingOption);
                if (result.AvailableShippingService == null)
                {
                    result.AvailableShippingService = new List<ShippingService>();
                }
                result.AvailableShippingService.Add(service);
            }

            XElement selectedNode = lineItemNode.Element(XName.Get(CartConstants.kSelectedShippingService, serviceNamespace));
            if (selectedNode != null)
            {
                result.SelectedShippingService = ShippingServiceFromNode(selectedNode);
            }

            XElement taxNode = lineItemNode.Element(XName.Get(CartConstants.kTax, serviceNamespace));
            if (taxNode != null)
            {
                result.Tax = TaxFromNode(taxNode);
            }

            return result;
        }
        #endregion

        #region UserFromNode
        public EbayUser UserFromNode(XElement userNode)
        {
            return new EbayUser(null);
        }
        #endregion

        #region TaxFromNode
        /// <summary>
        /// A missing salesTaxAmount gives a null amount. The percent and the flag pass 0.0 and
        /// false as their helper defaults.
        /// </summary>
        public Tax TaxFromNode(XElement taxNode)
        {
            string serviceNamespace = serviceNS.ToString();
            return new Tax()
            {
                SalesTaxAmount = AmountFromNode(taxNode.Element(XName.Get(CartConstants.kSalesTaxAmount, serviceNamespace))),
                SalesTaxPercent = taxNode.GetChildDouble(XName.Get(CartConstants.kSalesTaxPercent, serviceNamespace), 0.0),
                ShippingIncludedInTax = taxNode.GetChildBool(XName.Get(CartConstants.kShippingIncludedInTax, serviceNamespace), false)
            };
        }
        #endregion

        #region AmountFromNode
        /// <summary>
        /// Returns null for a missing node, so optional amounts can be passed straight in.
        /// Otherwise the currencyId attribute must exist, or its Value read fails. The invariant
        /// culture makes "12.50" parse as 12.5 even where the local culture uses a comma as decimal
        /// separator. Malformed text raises FormatException.
        /// </summary>
        public AmountType AmountFromNode(XElement amountNode)
        {
            if (amountNode == null)
            {
                return null;
            }

            string amountCurrencyIDStr = amountNode.Attribute(XName.Get("currencyId")).Value;
            double amountVal = Double.Parse(amountNode.Value, CultureInfo.InvariantCulture);

            return new AmountType(amountVal, amountCurrencyIDStr);

        }
        #endregion

        #region ShippingServiceFromNode
        /// <summary>
        /// Each field is optional. The delivery dates are kept as raw strings and not parsed.
        /// </summary>
        public ShippingService ShippingServiceFromNode(XElement shippingServiceNode)
        {
            string serviceNamespace = serviceNS.ToString();
            return new ShippingService()
            {
                ShippingServiceIdentifier = shippingServiceNode.GetChildString(XName.Get(CartConstants.kShippingServiceIdentifier, serviceNamespace), null),
                ShippingServiceName = shippingServiceNode.GetChildString(XName.Get(CartConstants.kShippingServiceName, serviceNamespace), null),
                ShippingServiceToken = shippingServiceNode.GetChildString(XName.Get(CartConstants.kShippingServiceToken, serviceNamespace), null),
                ShippingServiceCategory = shippingServiceNode.GetChildString(XName.Get(CartConstants.kShippingserviceCategory, serviceNamespace), null),
                ShippingServiceCost = AmountFromNode(shippingServiceNode.Element(XName.Get(CartConstants.kShippingCost, serviceNamespace))),
                DeliveryDateMin = shippingServiceNode.GetChildString(XName.Get(CartConstants.kDeliveryDateMin, serviceNamespace), null),
                DeliveryDateMax = shippingServiceNode.GetChildString(XName.Get(CartConstants.kDeliveryDateMax, serviceNamespace), null)
            };
        }
        #endregion

        #region OperationErrorsFromNode
        /// <summary>
        /// Only error children are mapped, so warnings never reach the list; with no errors the
        /// result is an empty list. Each parameter element needs a name attribute with no
        /// namespace. Its name and value are stored as a Tuple in ParametersList, which stays null
        /// for an error without parameters. The method is static, so the namespace is passed in.
        /// </summary>
        public static List<ApiError> OperationErrorsFromNode(XElement operationErrors, string nameSpace)
        {
            // <operationErrors> contains 0 to n <error>, 0 to n <warning>
            IEnumerable<XElement> errorNodes = operationErrors.Elements(XName.Get(CartConstants.kError, nameSpace));
            if (errorNodes == null) { return null; }

            var result = new List<ApiError>();

            // <error> contains errorID, category, domain, message, parameter - all mapped to ApiError
            foreach (XElement child in errorNodes)
            {
                ApiError error = new ApiError();

                error.ErrorCode = child.GetChildString(XName.Get(CartConstants.kErrorId, nameSpace), null);
                error.Domain = child.GetChildString(XName.Get(CartConstants.kDomain, nameSpace), null);
                error.Severity = child.GetChildString(XName.Get(CartConstants.kSeverity, nameSpace), null);
                error.Category = child.GetChildString(XName.Get(CartConstants.kCategory, nameSpace), null);
                error.Message = child.GetChildString(XName.Get(CartConstants.kMessage, nameSpace), null);

                // idiosyncrasy: zero or more <param> items
                IEnumerable<XElement> xparams = child.Elements(XName.Get(CartConstants.kParameter, nameSpace));
                if (xparams != null)
                {
                    foreach (XElement xparam in xparams)
                    {
                        NameValue<string> param = new NameValue<string>();
                        param.Name = xparam.Attribute(XName.Get("name")).Value;
                        param.Value = xparam.Value;
                        if (error.ParametersList == null)
                        {
                            error.ParametersList = new List<Tuple<string, string>>();
                        }
                        error.ParametersList.Add(new Tuple<string, string>(param.Name, param.Value));
                    }
                }

                // add
                result.Add(error);
            }

            return result;
        }

        #endregion
       

        #region Helpers

        /// <summary>
        /// Convenience for getting node
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public XElement GetNode(XElement parent, string name)
        {
            // Matches the exact local name in the service namespace. Element returns null when the
            // child is absent, so callers either check the result or treat that child as required.
            string serviceNamespace = serviceNS.ToString();
            return parent.Element(XName.Get(name, serviceNamespace));
        }
        #endregion
        
        #endregion

    }
    #endregion EbayCartResponse

    #region CreateCartResponse
    /// <summary>
    /// Response class for CreateCart
    /// </summary>
    public class CreateCartResponse : EbayCartResponse
    {
        /// <summary>
        /// Set only on success.
        /// </summary>
        public ShoppingCart Cart;

        #region SetupFromResponse
        internal override void SetupFromResponse()
        {
            // The base parsing runs first; the lines after it read contentNode and
            // IsSuccessOrWarning.
            base.SetupFromResponse();
            string serviceNamespace = serviceNS.ToString();
            if (this.IsSuccessOrWarning())
            {
                // The cart is mandatory on success 
                XElement cartResponseNode = contentNode.Element(XName.Get("cartResponse", serviceNamespace));
                // On success the cart sits at cartResponse/cart under contentNode.
                XElement cartNode = cartResponseNode.Element(XName.Get(CartConstants.kCart, serviceNamespace));
                this.Cart = CartFromNode(cartNode);
            }
            else
            {
                // On failure the errors sit under cartResponse/operationErrors. OperationErrors
                // stays null when that element is absent.
                XElement cartResponseNode = contentNode.Element(XName.Get("cartResponse", serviceNamespace));
                XElement operationErrors = cartResponseNode.Element(XName.Get(CartConstants.kOperationErrors, serviceNamespace));
                if (operationErrors != null)
                {
                    OperationErrors = EbayCartResponse.OperationErrorsFromNode(operationErrors, serviceNamespace);

                }
            }
        }
        #endregion
    }
    #endregion CreateCartResponse

    #region InitPaymentRequest
    public class InitPaymentRequest : EBayCartRequest
    {
        public string CartIdentifier;
        /// <summary>
        /// Must be set before BuildRequest, because AddressToNode reads its fields directly.
        /// </summary>
        public Address BillingAddress;
        public string ReturnURL;
        public string ErrorURL;
        public string PaymentMethod;
        /// <summary>
        /// Optional; when it is null no paymentMethodParameters element is written.
        /// </summary>
        public NameValueList PaymentMethodParameters;

        /// <summary>
        /// Minimal constructor
        /// </summary>
        public InitPaymentRequest()
            : base()
        {
            // Produces initPaymentRequest.
            this.soaOperationName = "initPayment";
            this.ResponseClass = typeof(InitPaymentResponse);
        }

        internal override void BuildRequest()
        {
            base.BuildRequest();
            string serviceNamespace = _serviceNS.ToString();
            var request = new XElement(XName.Get(soaOperationName + "Request", serviceNamespace));
            // cartIdentifier, billingAddress, returnURL, errorURL and paymentMethod are written in
            // this order. Null string fields are dropped because SimpleValueToNode returns null.
            request.Add(SimpleValueToNode<string>(CartConstants.kCartIdentifier, CartIdentifier));
            request.Add(AddressToNode(BillingAddress, serviceNamespace, CartConstants.kBillingAddress));
            request.Add(SimpleValueToNode(CartConstants.kReturnURL, ReturnURL));
            request.Add(SimpleValueToNode(CartConstants.kErrorURL, ErrorURL));
            request.Add(SimpleValueToNode(CartConstants.kPaymentMethod, PaymentMethod));

            // The parameters element is attached to the request before it is filled; parameters
            // added afterwards still appear inside it. An empty list gives an empty element.
            if (PaymentMethodParameters != null)
            {
                XElement pm = new XElement(XName.Get(CartConstants.kPaymentMethodParameters, serviceNamespace));
                request.Add(pm);
                foreach (NameValue<string> tuple in PaymentMethodParameters)
                {
                    pm.Add(ParameterToNode(tuple, serviceNamespace));
                }
            }

            _soapBodyNode.Add(request);
        }
    }
    #endregion InitPaymentRequest

    #region InitPaymentResponse
    public class InitPaymentResponse : EbayCartResponse
    {
        /// <summary>
        /// Unlike the cart replies, these are read directly under contentNode, not from a nested
        /// response element. Both stay null on failure.
        /// </summary>
        public string ReturnURL;
        public string PaymentToken;
        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            string serviceNamespace = serviceNS.ToString();
            if (IsSuccessOrWarning())
            {
                ReturnURL = contentNode.GetChildString(XName.Get(CartConstants.kReturnURL, serviceNamespace), null);
                PaymentToken = contentNode.GetChildString(XName.Get(CartConstants.kPaymentToken, serviceNamespace), null);
            }
            else
            {
                // The errors here are also read directly under contentNode.
                XElement operationErrors = contentNode.Element(XName.Get(CartConstants.kOperationErrors, serviceNamespace));
                if (operationErrors != null)
                {
                    OperationErrors = EbayCartResponse.OperationErrorsFromNode(operationErrors, serviceNamespace);
                }
            }
        }
    }
    #endregion InitPaymentResponse

    #region SetShippingAddressRequest
    public class SetShippingAddressRequest: EBayCartRequest
    {
        /// <summary>
        /// Must be set before BuildRequest, because AddressToNode reads its properties.
        /// </summary>
        public Address Address;
        public string CartIdentifier;
        /// <summary>
        /// Minimal constructor
        /// </summary>
        public SetShippingAddressRequest()
            : base()
        {
            this.soaOperationName = "setShippingAddress";
            this.ResponseClass = typeof(SetShippingAddressResponse);
        }

        public SetShippingAddressRequest(string cartIdentifier, Address address) : this()
        {
            Address = address;
            CartIdentifier = cartIdentifier;
        }

        internal override void BuildRequest()
        {
            base.BuildRequest();
            string serviceNamespace = _serviceNS.ToString();
            var addressReq = new XElement(XName.Get(soaOperationName + "Request", serviceNamespace));
            // This request puts the address element before cartIdentifier.
            addressReq.Add(AddressToNode(Address, serviceNamespace));
            addressReq.Add(SimpleValueToNode(CartConstants.kCartIdentifier, CartIdentifier));

            _soapBodyNode.Add(addressReq);
        }

    }
    #endregion SetShippingAddressRequest

    #region SetShippingAddressResponse
    public class SetShippingAddressResponse: EbayCartResponse
    {
        public ShoppingCart Cart;
        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();
            string serviceNamespace = serviceNS.ToString();
            // Looked up before the success check because both branches read from it. If
            // shippingResponse is absent, either branch fails with NullReferenceException.
            XElement shippingResponseNode = contentNode.Element(XName.Get("shippingResponse", serviceNamespace));
            if (IsSuccessOrWarning())
            {
                XElement cartNode = shippingResponseNode.Element(XName.Get(CartConstants.kCart, serviceNamespace));
                this.Cart = CartFromNode(cartNode);
            }
            else
            {
                XElement operationErrors = shippingResponseNode.Element(XName.Get(CartConstants.kOperationErrors, serviceNamespace));
                if (operationErrors != null)
                {
                    OperationErrors = EbayCartResponse.OperationErrorsFromNode(operationErrors, serviceNamespace);
                }
            }
        }
    }
    #endregion SetShippingAddressResponse
}
