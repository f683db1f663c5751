using System;
using System.Xml.Linq;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.MobileDeviceNotification;
using eBay.Common.Shared.Logging;


namespace eBay.Common.eBay.API.Services.MobileDeviceNotification
{
    #region Activate User On Device
    /* This is an example of the XML response to the ActivateUserOnDeviceRequest
    <?xml version="1.0" encoding="UTF-8"?>
    <activateUserOnDeviceResponse xmlns="http://www.ebay.com/marketplace/mobile/v1/services">
	    <ack>Success</ack>
	    <message>
		    <nameValueList>
			    <name>devURL</name>
			    <value>http://contact.ebay.com/ws/eBayISAPI.dll?view&amp;item=120814730566&amp;alerttracker=904ca3eaa60043c39436eb63803a5a02&amp;alertid=1</value>
		    </nameValueList>
		    <nameValueList>
			    <name>guid</name>
			    <value>904ca3eaa60043c39436eb63803a5a02</value>
		    </nameValueList>
		    <nameValueList>
			    <name>type</name>
			    <value>c</value>
		    </nameValueList>
		    <nameValueList>
			    <name>rule_name</name>
			    <value>msg10</value>
		    </nameValueList>
		    <nameValueList>
			    <name>priority</name>
			    <value>0</value>
		    </nameValueList>
		    <nameValueList>
			    <name>timestamp</name>
			    <value>Thu, 11 Oct 2012 14:04:55 -0700</value>
		    </nameValueList>
		    <nameValueList>
			    <name>prodURL</name>
			    <value>http://css.ebay.com/eps/eBayISAPI.dll?view&amp;item=120814730566&amp;alerttracker=904ca3eaa60043c39436eb63803a5a02&amp;alertid=1</value>
		    </nameValueList>
		    <nameValueList>
			    <name>ende_diff</name>
			    <value>730</value>
		    </nameValueList>
		    <nameValueList>
			    <name>title</name>
			    <value>MESSAGE_TITLE</value>
		    </nameValueList>
		    <nameValueList>
			    <name>category</name>
			    <value>system_message</value>
		    </nameValueList>
		    <nameValueList>
			    <name>requesterid</name>
			    <value>REQUESTER_ID</value>
	    </nameValueList>
    </activateUserOnDeviceResponse>
   */
    /// <summary>
    /// This request is made when performing a double opt-in request.
    /// </summary>
    public class ActivateUserOnDeviceRequest : EbayNotificationRequest
    {
		public ActivateUserOnDeviceRequest()
			: base()
		{
			soaOperationName = SoaOperation.activateUserOnDevice.ToString();
			ResponseClass = typeof(ActivateUserOnDeviceResponse);
		}

		internal override void BuildRequest()
		{
			base.BuildRequest();
	
			// Children are added in this order: userid, deviceHandle, description, language.
			AddUserId();
			AddDeviceHandle();
			AddDescription();
			AddLanguage();
		}
    }
    #endregion

    #region EbayNotificationResponse
    public class EbayNotificationResponse : EbaySoaResponse
    {
        public EbayNotificationResponse()
            : base(XNamespace.Get("http://www.ebay.com/marketplace/mobile/v1/services"))
        {
        }
		/// <summary>
		/// Notification services report errors in the Flavor1 layout, and their codes are described
		/// with the MDNS prefix.
		/// </summary>
		internal override ApiError ProcessErrorNode(XElement node)
		{
			return ProcessErrorNode_Flavor1(node);
		}
		public override String ErrorCodeDescription()
		{
			return ErrorCodeDescription("MDNS");
		}

    }
    #endregion

    #region Activate User On Device Response
    public class ActivateUserOnDeviceResponse : EbayNotificationResponse
    {
        public Boolean IsErrorNoSettingsFound
        {
            get
            {
                // Error code 10003 is matched as an exact string against the first error only.
                // Later errors in the list are not checked.
                if (FirstApiErrorListEntry != null && String.Equals(FirstApiErrorListEntry.ErrorCode, "10003"))
                    return true;
                else
                    return false;
            }
        }
	}
    #endregion

    #region Deactivate User On Device
    /* This is an example of an XML request to the DeviceNotifications. (The current error
     * returned here is an error in the API itself, but it shows an example of how to make
     * a request.)
        <?xml version="1.0" encoding="UTF-8"?>
	    <s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/">
		    <s:Header>
			    <X-EBAY-SOA-SECURITY-TOKEN>SECURITY_TOKEN</X-EBAY-SOA-REQUEST-EBAY-AUTH-TOKEN>
			    <X-EBAY-SOA-SERVICE-VERSION>1.0.0</X-EBAY-SOA-SERVICE-VERSION>
			    <X-EBAY-SOA-SERVICE-NAME>MobileDeviceNotificationService</X-EBAY-SOA-SERVICE-NAME>
			    <X-EBAY-SOA-OPERATION-NAME>deactivateUserOnDevice</X-EBAY-SOA-OPERATION-NAME>
		    </s:Header>
		    <s:Body>
			    <activateUserOnDeviceRequest xmlns="http://www.ebay.com/marketplace/mobile/v1/services">
				    <userid>USER_ID</userid>
				    <deviceHandle>
					    <deviceToken>DEVICE_TOKEN</deviceToken>
					    <deviceType>WPNS</deviceType>
				    </deviceHandle>
				    <description>Description only exists for <em>documentation</em> purposes</description>
			    </activateUserOnDeviceRequest>
		    </s:Body>
	    </s:Envelope>
	*/
    public class DeactivateUserOnDeviceRequest : EbayNotificationRequest
    {
		public DeactivateUserOnDeviceRequest()
			: base()
		{
			soaOperationName = SoaOperation.deactivateUserOnDevice.ToString();
			ResponseClass = typeof(DeactivateUserOnDeviceResponse);
		}

		internal override void BuildRequest()
		{
			base.BuildRequest();

			AddUserId();
			AddDeviceHandle();
			AddDescription();
			AddLanguage();
		}
    }
    #endregion

    #region Deactivate User On Device Response

    public class DeactivateUserOnDeviceResponse : EbayNotificationResponse
    {

	}
    #endregion

    #region Get Device Notification Subscriptions Request
	/* This is an example of an XML request to the DeviceNotifications. (The current error
	 * returned here is an error in the API itself, but it shows an example of how to make
	 * a request.)
        <?xml version="1.0" encoding="UTF-8"?>
	    <s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/">
		    <s:Header>
			    <X-EBAY-SOA-SECURITY-TOKEN>SECURITY_TOKEN</X-EBAY-SOA-REQUEST-EBAY-AUTH-TOKEN>
			    <X-EBAY-SOA-SERVICE-VERSION>1.0.0</X-EBAY-SOA-SERVICE-VERSION>
			    <X-EBAY-SOA-SERVICE-NAME>MobileDeviceNotificationService</X-EBAY-SOA-SERVICE-NAME>
			    <X-EBAY-SOA-OPERATION-NAME>getDeviceNotificationSubscriptions</X-EBAY-SOA-OPERATION-NAME>
		    </s:Header>
		    <s:Body>
			    <getDeviceNotificationSubscriptionsRequest xmlns="http://www.ebay.com/marketplace/mobile/v1/services">
				    <userid>USER_ID</userid>
				    <deviceHandle>
					    <deviceToken>DEVICE_TOKEN</deviceToken>
					    <deviceType>WPNS</deviceType>
				    </deviceHandle>
				    <description>Description only exists for <em>documentation</em> purposes</description>
			    </getDeviceNotificationSubscriptionsRequest>
		    </s:Body>
	    </s:Envelope>
	*/
    public class GetDeviceNotificationSubscriptionsRequest : EbayNotificationRequest
    {
		public GetDeviceNotificationSubscriptionsRequest()
			: base()
		{
			soaOperationName = SoaOperation.getDeviceNotificationSubscriptions.ToString();
			ResponseClass = typeof(GetDeviceNotificationSubscriptionsResponse);
		}

		internal override void BuildRequest()
		{
			base.BuildRequest();

			AddUserId();
			AddDeviceHandle();
			AddDescription();
			AddLanguage();
		}

		
    }
    #endregion

    #region GetDeviceNotificationSubscriptionsResponse
	/*Here we get the DeviceNotifications information.
	 *
	 <?xml version="1.0" encoding="UTF-8"?>
	<getDeviceNotificationSubscriptionsResponse xmlns="http://www.ebay.com/marketplace/mobile/v1/services">
		<ack>Success</ack>
		<active>false</active>
		<preferences>
			<preference>
				<eventName>OUTBID</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>BIDITEM</eventName>
				<state>Enable</state>
				<properties>
					<name>TimeLeft</name>
					<value>60</value>
				</properties>
			</preference>
			<preference>
				<eventName>WATCHITM</eventName>
				<state>Enable</state>
				<properties>
					<name>TimeLeft</name>
					<value>15</value>
				</properties>
			</preference>
			<preference>
				<eventName>BESTOFR</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>BODECLND</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>CNTROFFR</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>ITMSHPD</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>ITMPAID</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>BIDRCVD</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>ITMSOLD</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>ITMWON</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>MSGEBAYMSGHDR</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>MSGM2MMSGHDR</eventName>
				<state>Enable</state>
			</preference>
			<preference>
				<eventName>COCMPLT</eventName>
				<state>Enable</state>
			</preference>
		</preferences>
	</getDeviceNotificationSubscriptionsResponse>
	* 
	*/
    public class GetDeviceNotificationSubscriptionsResponse : EbayNotificationResponse
    {
		public NotificationPrefs NotificationPrefs;
		public Boolean ACTIVE;

		internal override void SetupFromResponse()
		{
			base.SetupFromResponse();

			if (IsContentReady())
			{
				ProcessResponse();
			}
		}

        protected Boolean StateParseHelper(XElement inNode)
        {
            // Any state other than exactly "Enable", including a missing state node, reads as
            // disabled.
            if (inNode.GetChildString(serviceNS + "state") != "Enable")
                return false;
            else
                return true;
        }

        protected void ProcessResponse()
        {
			try
			{

				if (contentNode != null)
				{
					// Only the literal "false" turns ACTIVE off. A missing or differently cased
					// value counts as active.
					String active = contentNode.GetChildString(serviceNS + "active");
					if (active == "false")
						ACTIVE = false;
					else
						ACTIVE = true;

					XElement preferencesNode = contentNode.Element(serviceNS + "preferences");
					// When there is no preferences node, NotificationPrefs stays null, so callers
					// have to handle a null value.
					if (preferencesNode == null)
					{
						return;
					}

					NotificationPrefs = new NotificationPrefs();
					var prefList = preferencesNode.Elements(serviceNS + "preference");
					foreach (XElement pref in prefList)
					{
						// Event names not listed here are ignored, and their fields in
						// NotificationPrefs keep their defaults.
						switch (pref.GetChildString(serviceNS + "eventName"))
						{
							case "OUTBID":
								NotificationPrefs.OutBid = StateParseHelper(pref);
								break;
							case "WATCHITM":
								NotificationPrefs.WatchItem = StateParseHelper(pref);
								// A WATCHITM with no properties node keeps the default time left.
								XElement wiNode = pref.Element(serviceNS + "properties");
								String wiName = wiNode == null ? null : wiNode.GetChildString(serviceNS + "name");
								if (wiName == "TimeLeft")
								{
									// A value that is missing or not numeric becomes -1.
									NotificationPrefs.WatchItemTimeLeft = wiNode.GetChildInteger(serviceNS + "value", -1);
								}
								break;
							case "BIDITEM":
								NotificationPrefs.BidItem = StateParseHelper(pref);
								XElement biNode = pref.Element(serviceNS + "properties");
								String biName = biNode == null ? null : biNode.GetChildString(serviceNS + "name");
								if (biName == "TimeLeft")
								{
									NotificationPrefs.BidItemTimeLeft = biNode.GetChildInteger(serviceNS + "value", -1);
								}
								break;
							case "BESTOFR":
								NotificationPrefs.BestOfferPlaced = StateParseHelper(pref);
								break;
							case "BODECLND":
								NotificationPrefs.BestOfferDeclined = StateParseHelper(pref);
								break;
							case "CNTROFFR":
								NotificationPrefs.CounterOffer = StateParseHelper(pref);
								break;
							case "ITMSHPD":
                                NotificationPrefs.ItemMarkedShipped = StateParseHelper(pref);
								break;
							case "ITMPAID":
								NotificationPrefs.ItemMarkedPaid = StateParseHelper(pref);
								break;
							case "BIDRCVD":
								NotificationPrefs.BidReceived = StateParseHelper(pref);
								break;
							case "ITMSOLD":
								NotificationPrefs.ItemSold = StateParseHelper(pref);
								break;
							case "ITMWON":
								NotificationPrefs.ItemWon = StateParseHelper(pref);
								break;
							case "MSGEBAYMSGHDR":
								NotificationPrefs.MyMessageseBayMessageHeader = StateParseHelper(pref);
								break;
							case "MSGM2MMSGHDR":
								NotificationPrefs.MyMessagesM2MMessageHeader = StateParseHelper(pref);
								break;
							case "COCMPLT":
								NotificationPrefs.AuctionCheckoutComplete = StateParseHelper(pref);
								break;
						}
					}
				}
			}
			catch (Exception e)
			{
				LoggingManager.Instance.Log(e);
			}
        }
    }
    #endregion

    #region Set Device Notification Subscriptions Request

    /*
		<?xml version="1.0" encoding="UTF-8"?>
		<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/">
			<s:Header>
				<X-EBAY-SOA-SECURITY-TOKEN>SECURITY_TOKEN</X-EBAY-SOA-REQUEST-EBAY-AUTH-TOKEN>
				<X-EBAY-SOA-SERVICE-VERSION>1.0.0</X-EBAY-SOA-SERVICE-VERSION>
				<X-EBAY-SOA-SERVICE-NAME>MobileDeviceNotificationService</X-EBAY-SOA-SERVICE-NAME>
				<X-EBAY-SOA-OPERATION-NAME>setDeviceNotificationSubscriptions</X-EBAY-SOA-OPERATION-NAME>
			</s:Header>
			<s:Body>
				<setDeviceNotificationSubscriptionsRequest xmlns="http://www.ebay.com/marketplace/mobile/v1/services">
					<userid>USER_ID</userid>
					<deviceHandle>
						<deviceToken>DEVICE_TOKEN</deviceToken>
						<deviceType>WPNS</deviceType>
					</deviceHandle>
					<description>Description only exists for <em>documentation</em> purposes</description>
					<preferences>
						<preference>
							<eventName>OUTBID</eventName>
							<state>Enable</state>
						</preference>
						<preference>
							<eventName>BIDITEM</eventName>
							<state>Enable</state>
							<properties>
								<name>TimeLeft</name>
								<value>60</value>
							</properties>
						</preference>
						<preference>
							<eventName>WATCHITM</eventName>
							<state>Enable</state>
							<properties>
								<name>TimeLeft</name>
								<value>15</value>
							</properties>
						</preference>
						<preference>
							<eventName>BESTOFR</eventName>
							<state>Disable</state>
						</preference>
						<preference>
							<eventName>BODECLND</eventName>
							<state>Disable</state>
						</preference>
						<preference>
							<eventName>CNTROFFR</eventName>
							<state>Disable</state>
						</preference>
						<preference>
							<eventName>ITMSHPD</eventName>
							<state>Disable</state>
						</preference>
						<preference>
							<eventName>ITMPAID</eventName>
							<state>Disable</state>
						</preference>
						<preference>
							<eventName>BIDRCVD</eventName>
							<state>Disable</state>
						</preference>
						<preference>
							<eventName>ITMSOLD</eventName>
							<state>Disable</state>
						</preference>
						<preference>
							<eventName>ITMWON</eventName>
							<state>Disable</state>
						</preference>
						<preference>
							<eventName>MSGEBAYMSGHDR</eventName>
							<state>Disable</state>
						</preference>
						<preference>
							<eventName>MSGM2MMSGHDR</eventName>
							<state>Disable</state>
						</preference>
						<preference>
							<eventName>COCMPLT</eventName>
							<state>Disable</state>
						</preference>
					</preferences>
				</setDeviceNotificationSubscriptionsRequest>
			</s:Body>
		</s:Envelope>
     */
    public class SetDeviceNotificationSubscriptionsRequest : EbayNotificationRequest
    {
		public NotificationPrefs NotificationPrefs;

		public SetDeviceNotificationSubscriptionsRequest()
			: base()
		{
			soaOperationName = SoaOperation.setDeviceNotificationSubscriptions.ToString();
			ResponseClass = typeof(SetDeviceNotificationSubscriptionsResponse);
		}

		/// <summary>
		/// The properties block is written only when both name and value are non-empty. Otherwise
		/// the preference carries just eventName and state.
		/// </summary>
		protected void AddPreference(XElement parentNode, String nameSpace, String code, Boolean enabled, String name = null, String value = null)
		{
			var prefNode = new XElement(XName.Get("preference", nameSpace));

			prefNode.Add(new XElement(XName.Get("eventName", nameSpace), code));
			prefNode.Add(new XElement(XName.Get("state", nameSpace), enabled ? "Enable" : "Disable"));
			if (!String.IsNullOrEmpty(name) && !String.IsNullOrEmpty(value))
			{
				var props = new XElement(XName.Get("properties", nameSpace));
				props.Add(new XElement(XName.Get("name", nameSpace), name));
				props.Add(new XElement(XName.Get("value", nameSpace), value));
				prefNode.Add(props);
			}
			parentNode.Add(prefNode);
		}

		/// <summary>
		/// NotificationPrefs has to be assigned before building, because every line below reads it.
		/// </summary>
		internal override void BuildRequest()
		{
			base.BuildRequest();

			AddUserId();
			AddDeviceHandle();
			AddDescription();
			AddLanguage();

			string nameSpace = _serviceNS.ToString();
			var prefsNode = new XElement(XName.Get("preferences", nameSpace));
			AddPreference(prefsNode, nameSpace, "OUTBID", NotificationPrefs.OutBid);
			// TimeLeft is sent only for an enabled BIDITEM or WATCHITM. A disabled one is sent
			// without properties.
			if (NotificationPrefs.BidItem)
				AddPreference(prefsNode, nameSpace, "BIDITEM", NotificationPrefs.BidItem, "TimeLeft", NotificationPrefs.BidItemTimeLeft.ToString());
			else
				AddPreference(prefsNode, nameSpace, "BIDITEM", NotificationPrefs.BidItem);
			if (NotificationPrefs.WatchItem)
				AddPreference(prefsNode, nameSpace, "WATCHITM", NotificationPrefs.WatchItem, "TimeLeft", NotificationPrefs.WatchItemTimeLeft.ToString());
			else
				AddPreference(prefsNode, nameSpace, "WATCHITM", NotificationPrefs.WatchItem);
			AddPreference(prefsNode, nameSpace, "BESTOFR", NotificationPrefs.BestOfferPlaced);
			AddPreference(prefsNode, nameSpace, "BODECLND", NotificationPrefs.BestOfferDeclined);
			AddPreference(prefsNode, nameSpace, "CNTROFFR", NotificationPrefs.CounterOffer);
            AddPreference(prefsNode, nameSpace, "ITMSHPD", NotificationPrefs.ItemMarkedShipped);
			AddPreference(prefsNode, nameSpace, "ITMPAID", NotificationPrefs.ItemMarkedPaid);
			AddPreference(prefsNode, nameSpace, "BIDRCVD", NotificationPrefs.BidReceived);
			AddPreference(prefsNode, nameSpace, "ITMSOLD", NotificationPrefs.ItemSold);
			AddPreference(prefsNode, nameSpace, "ITMWON", NotificationPrefs.ItemWon);
			AddPreference(prefsNode, nameSpace, "MSGEBAYMSGHDR", NotificationPrefs.MyMessageseBayMessageHeader);
			AddPreference(prefsNode, nameSpace, "MSGM2MMSGHDR", NotificationPrefs.MyMessagesM2MMessageHeader);
			AddPreference(prefsNode, nameSpace, "COCMPLT", NotificationPrefs.AuctionCheckoutComplete);
            
			RequestNode.Add(prefsNode);
		}
    }
    #endregion

    #region Set Device Notification Subscriptions Response
	/*
	 <?xml version="1.0" encoding="UTF-8"?>
	<setDeviceNotificationSubscriptionsResponse xmlns="http://www.ebay.com/marketplace/mobile/v1/services">
		<ack>Success</ack>
	</setDeviceNotificationSubscriptionsResponse>
	*/
    public class SetDeviceNotificationSubscriptionsResponse : EbayNotificationResponse
    {

	}
    #endregion
}
