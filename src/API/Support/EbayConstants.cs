/*
 * Collects the fixed strings the API layer shares. These include HTTP header names and content
 * types for the Trading, Shopping, Finding and SOA-style services, XML namespaces, acknowledgement
 * values, and element names for building and parsing request and response XML. Every member is a
 * compile-time constant except BaseResultServiceNamespace, a static XNamespace. Several values
 * repeat under different names, so one header or element can be reached through more than one
 * constant.
 */
using System;
using eBay.Common.Shared.Logging;
using System.Xml.Linq;
using Windows.Security.ExchangeActiveSyncProvisioning;

namespace eBay.Common.eBay.API.Support
{
   /// <summary>
   /// Internal, so only this assembly sees these names. Changing a value changes every request or
   /// parse that refers to it.
   /// </summary>
   internal class EbayConstants
    {
       /// <summary>
       /// HTTP Header Key
       /// </summary>
       public const  string kContentType = "Content-Type";
       /// <summary>
       /// Used for SOAP 1.2 envelopes, matching the SOAP 1.2 envelope namespace in kSoapNamespace
       /// and the SOAP12 protocol set on authentication requests.
       /// </summary>
       public const  string kContentTypeSoap = "application/soap+xml; charset=UTF-8";
       public const  string kContentTypeXml = "text/xml; charset=UTF-8";
       /// <summary>
       /// The boundary is fixed inside the header value, so any multipart body sent with it must
       /// separate its parts with that same boundary token.
       /// </summary>
       public const  string kContentTypeMultiPart = "multipart/form-data; boundary=MIME_boundary";

       public const string kSoapNamespace = "http://www.w3.org/2003/05/soap-envelope";
       /// <summary>
       /// Same string as kDefaultNamespace, but as an XNamespace so it can be joined to a local
       /// name with the + operator. It is a static field because XNamespace cannot be a const.
       /// </summary>
       public static XNamespace BaseResultServiceNamespace = "urn:ebay:apis:eBLBaseComponents";
       public const string kDefaultNamespace = "urn:ebay:apis:eBLBaseComponents";

       public const string kDefaultUserAgentValue = "eBayWinMo";

       public const string kAPIUserAgent = "User-Agent";
       public const string kAPIDeviceGUID = "X-EBAY3PP-DEVICE-ID";

       public const string kAPIDevName = "X-EBAY-API-DEV-NAME";
       public const string kAPIAppName = "X-EBAY-API-APP-NAME";
       public const string kAPICertName = "X-EBAY-API-CERT-NAME";

       public const string kAPICompatLevel = "X-EBAY-API-COMPATIBILITY-LEVEL";
       public const string kAPICallName = "X-EBAY-API-CALL-NAME";

       /// <summary>
       /// Trading and Finding share the header name X-EBAY-API-SITEID while Shopping uses a
       /// hyphenated SITE-ID, so pick the constant for the service being called rather than
       /// assuming one spelling.
       /// </summary>
       public const string kAPISiteIDTrading = "X-EBAY-API-SITEID";
       public const string kAPISiteIDShopping = "X-EBAY-API-SITE-ID";
       public const string kAPISiteIDFinding = "X-EBAY-API-SITEID";

       public const string kAPIAppID = "X-EBAY-API-APP-ID";

       public const string kAPIVersion = "X-EBAY-API-VERSION";

       public const string kAPIRequestEncoding = "X-EBAY-API-REQUEST-ENCODING";

       public const string kTradingIAFToken =    "X-EBAY-API-IAF-TOKEN";

       
       public const string kEBayDevName = "X-EBAY-DEVNAME";
       public const string kEBayCertName =  "X-EBAY-CERTNAME"; 
       /// <summary>
       /// Same value as kAPIVersion, so both constants name one header.
       /// </summary>
       public const string kEBayApiVersion =  "X-EBAY-API-VERSION";

       public const string kSOAConsumerID = "X-EBAY-SOA-CONSUMER-ID";

       public const string kSOAGlobalID = "X-EBAY-SOA-GLOBAL-ID";

       public const string kSOAOperationName = "X-EBAY-SOA-OPERATION-NAME";

       public const string kSOAAPIVersion = "X-EBAY-SOA-SERVICE-VERSION";

       public const string kSOAServiceName = "X-EBAY-SOA-SERVICE-NAME";

       public const string kSOASecurityToken = "X-EBAY-SOA-SECURITY-TOKEN";

       public const string kSOADataFormat = "X-EBAY-SOA-REQUEST-DATA-FORMAT";   
       public const string kSOADataResponseFormat = "X-EBAY-SOA-RESPONSE-DATA-FORMAT";
       
       public const string kSOAMessageProtocol = "X-EBAY-SOA-MESSAGE-PROTOCOL";

       public const string kSOASoapAction = "SOAPAction";
       public const string kSOASecurityIAFToken = "X-EBAY-SOA-SECURITY-IAFTOKEN";
       /// <summary>
       /// The same header name is assigned as soaAppIDHeaderName by the user authentication
       /// request.
       /// </summary>
       public const string kSOASecurityAppName = "X-EBAY-SOA-SECURITY-APPNAME";

       /// <summary>
       /// Common XML constants
       /// </summary>
       public const string kSOASuccess = "Success";
       /// <summary>
       /// kSOASuccess and kSOAWarning have the same values as kElementValueSuccess and
       /// kElementValueWarning below.
       /// </summary>
       public const string kSOAFailure = "Failure";
       public const string kSOAWarning = "Warning";
       public const string kSOAPartialFailure = "PartialFailure";

       public const string kCommaSeperator = ",";
       /// <summary>
       /// A string.Format template that wraps text in a CDATA section. The text must not itself
       /// contain the sequence that ends a CDATA section, or the section would close early.
       /// </summary>
       public const string kElementCDataFormat = @"<![CDATA[{0}]]>";

       // Generic Response
       public const string kElementNameAck = "Ack";
       public const string kElementNameTimestamp = "Timestamp";
       public const string kElementNameErrors = "Errors";
       public const string kElementNameSeverityCode = "SeverityCode";
       public const string kElementNameErrorCode = "ErrorCode";
       public const string kElementNameShortMessage = "ShortMessage";
       public const string kElementNameLongMessage = "LongMessage";
       public const string kElementValueSuccess = "Success";
       public const string kElementValueWarning = "Warning";

       // Common response element
       public const string kElementNameIncludeSelector = "IncludeSelector";
       public const string kElementNameItem = "Item";
       public const string kElementNameSite = "Site";
       /// <summary>
       /// RemoveFromWatchListRequest adds one element with this name to the request body for each
       /// item ID.
       /// </summary>
       public const string kElementNameItemID = "ItemID";
       public const string kElementNameUserID = "UserID";
       public const string kElementNameTransactionID = "TransactionID";

       public const string kElementNameUser = "User";

       public const string kElementNameBuyItNowPrice = "BuyItNowPrice";
       public const string kElementNameConvertedBuyItNowPrice = "ConvertedBuyItNowPrice";

       public const string kElementNameMaxKeywords = "MaxKeywords";

       public const string kElementNameCategoryId = "CategoryID";

       public const string kElementNameDetails = "Details";

       public const string kElementNameAutoPay = "AutoPay";
       public const string kElementNameTitle = "Title";
       public const string kElementNameTimeLeft = "TimeLeft";
       public const string kElementNameListingType = "ListingType";
       public const string kElementNameLocation = "Location";
       public const string kElementNameShipToLocations = "ShipToLocations";  //site supported
       public const string kElementNameExcludeShipToLocation = "ExcludeShipToLocation"; //request
       public const string kElementNameDescription = "Description";
       public const string kElementNameSeller = "Seller";
       public const string kElementNameItemSpecifics = "ItemSpecifics";
       public const string kElementNameHighBidder = "HighBidder";
       public const string kElementNamePaymentMethods = "PaymentMethods";
       public const string kElementNamePaymentDetails = "PaymentDetails";
       public const string kElementNameHoursToDeposit = "HoursToDeposit";
       public const string kElementNameQuantity = "Quantity";
       public const string kElementNameQuantitySold = "QuantitySold";
       /// <summary>
       /// Names an attribute, not an element, despite the kElementName prefix.
       /// </summary>
       public const string kElementNameCurrencyIDAttribute = "currencyID";
       public const string kElementNameVATStatus = "VATStatus";
       public const string kElementNameBidCount = "BidCount";
       public const string kElementNameMinimumToBid = "MinimumToBid";

       public const string kElementNamePictureURL = "PictureURL";
       public const string kElementNameListingStatus = "ListingStatus";
       public const string kElementNameGalleryURL = "GalleryURL";
       public const string kElementNameShippingServiceCost = "ShippingServiceCost";
       public const string kElementNameListedShippingServiceCost = "ListedShippingServiceCost";
       public const string kElementNameConvertedCurrentPrice = "ConvertedCurrentPrice";
       public const string kElementNameCurrentPrice = "CurrentPrice";
       public const string kElementNameConditionId = "ConditionID";
       public const string kElementNameConditionDisplayName = "ConditionDisplayName";
       /// <summary>
       /// The value is plural, unlike the constant's identifier.
       /// </summary>
       public const string kElementNameBestOfferDetail = "BestOfferDetails";
       public const string kElementNameBestOfferEnabled = "BestOfferEnabled";
       public const string kElementNameReserveMet = "ReserveMet";

       public const string kElementNameBuyItNowAvailable = "BuyItNowAvailable";
       public const string kElementNameHandlingTime = "HandlingTime";
       public const string kElementNameReturnPolicy = "ReturnPolicy";

       public const string kElementNameFeedBackScore = "FeedbackScore";       
       public const string kElementNamePositiveFeedbackPercent = "PositiveFeedbackPercent";       
       public const string kElementNameRegistrationDate = "RegistrationDate";       
       /// <summary>
       /// The value differs from the identifier, so search by value when tracing where this element
       /// is read.
       /// </summary>
       public const string kElementNameUserImage = "MyWorldSmallImage";       
       
    }
}
