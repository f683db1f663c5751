/*
 * Builds one SOAP 1.2 trackEvent call to the mobile tracking service and reads back a single
 * key/value property from the reply. The request constructor fixes the SOA protocol, service,
 * operation and format. If a user is signed in at construction time, it also attaches the IAF
 * token reference. BuildRequest needs SessionPackage set first: it writes one session element,
 * then one trackingEvent element per event, each starting with a c tag followed by the event's own
 * tags. The response stores the value paired with the rovercookie key in MediaPlexId, and the
 * request sends the MediaPlexId setting under that same key.
 */
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Tracking;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.DataManagers;
using System;
using System.Net;
using System.Xml.Linq;

namespace eBay.Common.eBay.API.Services.Tracking
{
    public class MtsTrackEventRequest : EbaySoaRequest
    {
        /// <summary>
        /// Must be set before the request is built, since BuildRequest reads its Session and
        /// EventList without a null check.
        /// </summary>
        public TrackingSessionPackage SessionPackage { get; set; }

        /// <summary>
        /// Custom format with a quoted literal T, milliseconds and a literal Z; formatting does no
        /// time-zone conversion, so the text shows whatever clock the DateTime value already holds.
        /// </summary>
        private const String _dateFormatString = "yyyy-MM-dd\"T\"HH:mm:ss.fffZ";

        public MtsTrackEventRequest()
            : base("http://www.ebay.com/marketplace/mobile/v1/services")
        {
            this.soaMessageProtocol = "SOAP12";
            this.soaServiceName = "MobileTrackingService";
            this.soaAppIDHeaderName = "X-EBAY-SOA-SECURITY-APPNAME";
            this.soaResponseDataFormat = "XML";
            this.soaApiVersion = EbaySettings.Instance.MobileTrackingServiceVersion;
            this.soaOperationName = "trackEvent";
            // Sign-in state is read only once here, so signing in or out later does not change a
            // request that already exists.
            if (SignedInUserManager.Instance.IsSignedIn)
            {
                this.iafTokenRef = EbaySettings.Instance.UserAuthTokenIaf;
                this.requiresIAFTokenRef = true;
            }

            this.ResponseClass = typeof(MtsTrackEventResponse);
        }

        internal override String ApiUrl()
        {
            return EbaySettings.Instance.MobileTrackingServiceUrl;
        }

        /// <summary>
        /// special for MTS services
        /// </summary>
        /// <param name="urlRequest"></param>
        internal override void ConfigureURLRequestHeaders(HttpWebRequest urlRequest)
        {
            base.ConfigureURLRequestHeaders(urlRequest);

            // Added after the base headers, so these three go on every tracking call alongside the
            // base set.
            SetRequestHeaderValue(urlRequest, "X-EBAY-MOBILE-APP-NAME", EbaySettings.Instance.ApplicationName);
            SetRequestHeaderValue(urlRequest, "X-EBAY-MOBILE-MTS-APPID", EbaySettings.Instance.MtsAppId);
            SetRequestHeaderValue(urlRequest, "X-EBAY-MOBILE-APP-VERSION", EbaySettings.Instance.ApplicationVersion);
        }

        /// <summary>
        /// special for MTS services
        /// </summary>
        internal override void BuildRequest()
        {
            base.BuildRequest();

            String basicTypesNS = this._serviceNS.ToString();

            // The element name is the operation name plus Request, in the service namespace; the
            // session element is added before all event elements.
            XElement requestNode = new XElement(XName.Get((this.soaOperationName + "Request"), basicTypesNS));
            requestNode.Add(this.CreateNode("verbose", "errors")); // so we can decode exceptions like bad app ID

            requestNode.Add(BuildSessionData(basicTypesNS, this.SessionPackage.Session));

            // Events are written in EventList order; an empty list still sends the session data.
            foreach (TrackingEvent myEvent in this.SessionPackage.EventList)
            {
                requestNode.Add(BuildTrackEventData(basicTypesNS, myEvent));
            }

            // The request element is appended to the SOAP body prepared by base.BuildRequest,
            // which is why the base call comes first.
            this._soapBodyNode.Add(requestNode);
        }

        /// <summary>
        /// Wraps one key and value as a trackingParameter. Spaces in the value, but not in the key,
        /// become underscores, so Home Page is sent as Home_Page; a null value throws on Replace.
        /// </summary>
        protected XElement BuildKeyValuePair(String inNamespace, String inTag, String inValue)
        {
            XElement tagValueNode = new XElement(XName.Get("trackingParameter", inNamespace));
            tagValueNode.Add(this.CreateNode("key", inTag));
            String ourString = inValue.Replace(" ", "_");
            tagValueNode.Add(this.CreateNode("value", ourString));
            return tagValueNode;
        }

        /// <summary>
        /// Skips null or empty values, so absent session fields produce no element at all.
        /// </summary>
        protected void AddNonNullOnly(String inNamespace, XElement inSessionNode, String inKey, String inValue)
        {
            if (String.IsNullOrEmpty(inValue))
            {
                return;
            }

            inSessionNode.Add(BuildKeyValuePair(inNamespace, inKey, inValue));
        }

        /// <summary>
        /// Session fields are emitted under short fixed keys in this order, each only when its
        /// value is non-empty.
        /// </summary>
        protected XElement BuildSessionData(String inNamespace, TrackingSession inSession)
        {
            XElement sessionNode = new XElement(XName.Get("trackingSessionData", inNamespace));
            this.AddNonNullOnly(inNamespace, sessionNode, "dn", inSession.DeviceName);
            this.AddNonNullOnly(inNamespace, sessionNode, "mos", inSession.MobileOsName);
            this.AddNonNullOnly(inNamespace, sessionNode, "osv", inSession.MobileOsVersion);
            this.AddNonNullOnly(inNamespace, sessionNode, "tz", inSession.TimeZoneOffset);
            this.AddNonNullOnly(inNamespace, sessionNode, "tzname", inSession.TimeZoneName);
            this.AddNonNullOnly(inNamespace, sessionNode, "userprefsiteid", inSession.SiteID);
            this.AddNonNullOnly(inNamespace, sessionNode, "mnt", inSession.NetworkType);
            this.AddNonNullOnly(inNamespace, sessionNode, "res", inSession.ScreenResolution);
            this.AddNonNullOnly(inNamespace, sessionNode, "memsz", inSession.MemorySize);
            this.AddNonNullOnly(inNamespace, sessionNode, "user_name", inSession.UserName);
            this.AddNonNullOnly(inNamespace, sessionNode, "CarrierID", inSession.CarrierID);

            this.AddNonNullOnly(inNamespace, sessionNode, "stsl", inSession.SessionStartTime.ToString(_dateFormatString));
            this.AddNonNullOnly(inNamespace, sessionNode, "pkver", inSession.PackageVersion);
            this.AddNonNullOnly(inNamespace, sessionNode, "oemid", inSession.OemID);

            this.AddNonNullOnly(inNamespace, sessionNode, "rovercookie", EbaySettings.Instance.MediaPlexId);

            return sessionNode;
        }

        protected XElement BuildTrackingParameter(String inNamespace, Tuple<String, String> inTagAndValue)
        {
            return this.BuildKeyValuePair(inNamespace, inTagAndValue.Item1, inTagAndValue.Item2);
        }

        /// <summary>
        /// see business rules for tag key and value limitations
        /// </summary>
        /// <param name="inNamespace"></param>
        /// <param name="inEvent"></param>
        /// <returns></returns>
        protected XElement BuildTrackEventData(String inNamespace, TrackingEvent inEvent)
        {
            XElement trackingEventNode = new XElement(XName.Get("trackingEvent", inNamespace));
            // eventTimestamp and eventName sit directly under trackingEvent, while the tags sit
            // two levels down under eventProperty and tags.
            trackingEventNode.Add(this.CreateNode("eventTimestamp", inEvent.EventTime.ToString(_dateFormatString)));
            trackingEventNode.Add(this.CreateNode("eventName", inEvent.EventName));

            // payload
            XElement eventPropertyNode = new XElement(XName.Get("eventProperty", inNamespace));
            trackingEventNode.Add(eventPropertyNode);

            // list of types
            XElement typeNode = new XElement(XName.Get("tags", inNamespace));
            eventPropertyNode.Add(typeNode);

            // always add the ctagBotBuster
            Tuple<String, String> botBuster = new Tuple<String, String>("c", TrackingManager.Instance.CTagBotBuster.ToString());
            // The value comes from TrackingManager at build time, so all events in one request
            // carry the same c value.
            typeNode.Add(BuildTrackingParameter(inNamespace, botBuster));

            // Event tags go through BuildKeyValuePair with no empty check, so unlike session
            // fields an empty value is still sent.
            foreach (Tuple<String, String> tagAndValue in inEvent.TagAndValueList)
            {
                typeNode.Add(BuildTrackingParameter(inNamespace, tagAndValue));
            }

            return trackingEventNode;
        }
    }

    public class MtsTrackEventResponse : EbaySoaResponse
    {
        public String MediaPlexId { get; set; }

        public MtsTrackEventResponse()
            : base("http://www.ebay.com/marketplace/mobile/v1/services")
        {
        }

        /// <summary>
        /// Hook to extract response elements from response
        /// </summary>
        internal override void SetupFromResponse()
        {
            base.SetupFromResponse();

            if (this.IsContentReady())
            {
                this.ProcessResponse();
            }
        }

        /// <summary>
        /// Standard approach
        /// </summary>
        /// <param name="node">The error node.</param>
        /// <returns></returns>
        internal override ApiError ProcessErrorNode(XElement node)
        {
            return this.ProcessErrorNode_Flavor1(node);
        }

        /// <summary>
        /// Reads only the first key and the first value children of responseProperties; MediaPlexId
        /// stays null unless that key is exactly rovercookie and a value element exists.
        /// </summary>
        protected void ProcessResponse()
        {
            if (this.contentNode != null)
            {
                XElement responsePropertiesNode = this.contentNode.Element(this.serviceNS + "responseProperties");
                if (responsePropertiesNode != null)
                {
                    XElement keyNode = responsePropertiesNode.Element(this.serviceNS + "key");
                    if (keyNode != null && keyNode.Value == "rovercookie")
                    {
                        XElement valueNode = responsePropertiesNode.Element(this.serviceNS + "value");
                        if (valueNode != null)
                        {
                            this.MediaPlexId = valueNode.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called to get description for error code from known errors
        /// </summary>
        /// <returns></returns>
        public override String ErrorCodeDescription()
        {
            return this.ErrorCodeDescription("MTS");
        }
    }
}
