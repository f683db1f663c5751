using System;
using System.Xml.Linq;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Models.Finding;

namespace eBay.Common.eBay.API.Services.Finding
{
    //Example:
	/*
	<findItemsAdvancedResponse xmlns="http://www.ebay.com/marketplace/search/v1/services">
		<ack>Success</ack>
		<version>1.12.0</version>
		<timestamp>2013-01-03T12:17:37.275Z</timestamp>
		<searchResult count="3">
			<item>
				<itemId>320975506298</itemId>
				<title>NEW Apple iPhone 5 - 64GB - Black Slate (Verizon) Smartphone</title>
				<globalId>EBAY-COM</globalId>
				<primaryCategory>
					<categoryId>15032</categoryId>
					<categoryName>Cell Phones &amp; Smartphones</categoryName>
				</primaryCategory>
				<galleryURL>http://thumbs1.ebaystatic.com/m/mZa7yQ-Ut7C0BjqaT7jzUvA/140.jpg</galleryURL>
				<viewItemURL>http://www.ebay.com/itm/NEW-Apple-iPhone-5-64GB-Black-Slate-Verizon-Smartphone-/320975506298?pt=US_Cell_Phones&amp;hash=item4abdb2f13a</viewItemURL>
				<productId type="ReferenceID">97801461</productId>
				<paymentMethod>PayPal</paymentMethod>
				<autoPay>true</autoPay>
				<country>US</country>
				<shippingInfo>
					<shippingServiceCost currencyId="USD">0.0</shippingServiceCost>
					<shippingType>Free</shippingType>
					<shipToLocations>Worldwide</shipToLocations>
					<expeditedShipping>true</expeditedShipping>
					<oneDayShippingAvailable>false</oneDayShippingAvailable>
					<handlingTime>3</handlingTime>
				</shippingInfo>
				<sellingStatus>
					<currentPrice currencyId="USD">535.0</currentPrice>
					<convertedCurrentPrice currencyId="USD">535.0</convertedCurrentPrice>
					<sellingState>Active</sellingState>
					<timeLeft>P12DT9H37M27S</timeLeft>
				</sellingStatus>
				<listingInfo>
					<bestOfferEnabled>false</bestOfferEnabled>
					<buyItNowAvailable>true</buyItNowAvailable>
					<buyItNowPrice currencyId="USD">535.0</buyItNowPrice>
					<convertedBuyItNowPrice currencyId="USD">535.0</convertedBuyItNowPrice>
					<startTime>2012-11-14T18:40:50.000Z</startTime>
					<endTime>2013-01-15T22:18:17.000Z</endTime>
					<listingType>FixedPrice</listingType>
					<gift>false</gift>
				</listingInfo>
				<returnsAccepted>true</returnsAccepted>
				<condition>
					<conditionId>7000</conditionId>
					<conditionDisplayName>For parts or not working</conditionDisplayName>
				</condition>
			</item>
			<item>
				<itemId>280962470784</itemId>
				<title>NEW Verizon Apple iPhone 4 16GB White Smartphone (Unlocked)</title>
				<subtitle>Verizon iPhone 4 16GB, 32GB or 64GB Unlocked (SIMFREE) WHITE Smartphone, Apple Retail, Warranty, 11/2012. Sealed in Unopened Box!</subtitle>
				<globalId>EBAY-US</globalId>
				<primaryCategory>
					<categoryId>15032</categoryId>
					<categoryName>Cell Phones &amp; Smartphones</categoryName>
				</primaryCategory>
				<galleryURL>http://thumbs1.ebaystatic.com/m/m1jh63mB71ske4e60bf3k0w/140.jpg</galleryURL>
				<viewItemURL>http://www.ebay.com/itm/NEW-Verizon-Apple-iPhone-4-16GB-White-Smartphone-Unlocked-/280962470784?pt=US_Cell_Phones&amp;hash=item416a271a00</viewItemURL>
				<productId type="ReferenceID">46257511</productId>
				<paymentMethod>PayPal</paymentMethod>
				<autoPay>true</autoPay>
				<country>US</country>
				<shippingInfo>
					<shippingServiceCost currencyId="USD">0.0</shippingServiceCost>
					<shippingType>Free</shippingType>
					<shipToLocations>Worldwide</shipToLocations>
					<expeditedShipping>true</expeditedShipping>
					<oneDayShippingAvailable>false</oneDayShippingAvailable>
					<handlingTime>1</handlingTime>
				</shippingInfo>
				<sellingStatus>
					<currentPrice currencyId="USD">314.0</currentPrice>
					<convertedCurrentPrice currencyId="USD">314.0</convertedCurrentPrice>
					<bidCount>18</bidCount>
					<sellingState>Active</sellingState>
					<timeLeft>P5DT17H29M56S</timeLeft>
				</sellingStatus>
				<listingInfo>
					<bestOfferEnabled>false</bestOfferEnabled>
					<buyItNowAvailable>true</buyItNowAvailable>
					<buyItNowPrice currencyId="USD">599.99</buyItNowPrice>
					<convertedBuyItNowPrice currencyId="USD">599.99</convertedBuyItNowPrice>
					<startTime>2012-12-30T02:49:35.000Z</startTime>
					<endTime>2013-01-09T07:27:02.000Z</endTime>
					<listingType>Auction</listingType>
					<gift>false</gift>
				</listingInfo>
				<returnsAccepted>true</returnsAccepted>
				<condition>
					<conditionId>1000</conditionId>
					<conditionDisplayName>New</conditionDisplayName>
				</condition>
			</item>
			<item>
				<itemId>170919006167</itemId>
				<title>* New iPhone 5 Hybrid Case - RED * Armored Robot Hard Hybrid Cover - 5th Gen Smartphone Phone * UK Seller - Next Day Delivery!!</title>
				<subtitle>Premium PC Silicone * Easy Attachment Protection Cover for Apple iPhone 5 - Stand Included 4 Viewing Texting Movies * 4.9 Rated Sellers!</subtitle>
				<globalId>EBAY-GB</globalId>
				<primaryCategory>
					<categoryId>108851</categoryId>
					<categoryName>Cell Phone Cases, Covers &amp; Skins</categoryName>
				</primaryCategory>
				<galleryURL>http://thumbs2.ebaystatic.com/m/mHaMKuW8ulEMS-RDprE9_GQ/140.jpg</galleryURL>
				<viewItemURL>http://www.ebay.com/itm/New-iPhone-5-Hybrid-Case-RED-Armored-Robot-Hard-Hybrid-Cover-5th-Gen-Siphone-UK-Seller-Next-Da-/170919006167?pt=US_Cell_Phone_Cases_Covers_Skins&amp;hash=item27ce99d897</viewItemURL>
				<paymentMethod>PayPal</paymentMethod>
				<autoPay>false</autoPay>
				<country>GB</country>
				<shippingInfo>
					<shippingServiceCost currencyId="USD">4.16</shippingServiceCost>
					<shippingType>Flat</shippingType>
					<shipToLocations>Worldwide</shipToLocations>
					<expeditedShipping>true</expeditedShipping>
					<oneDayShippingAvailable>false</oneDayShippingAvailable>
					<handlingTime>3</handlingTime>
				</shippingInfo>
				<sellingStatus>
					<currentPrice currencyId="GBP">0.99</currentPrice>
					<convertedCurrentPrice currencyId="USD">1.58</convertedCurrentPrice>
					<sellingState>Ended</sellingState>
					<timeLeft>P0DT0H59M54S</timeLeft>
				</sellingStatus>
				<listingInfo>
					<bestOfferEnabled>true</bestOfferEnabled>
					<buyItNowAvailable>false</buyItNowAvailable>
					<startTime>2012-12-26T13:28:09.000Z</startTime>
					<endTime>2013-01-02T13:28:09.000Z</endTime>
					<listingType>AuctionWithBIN</listingType>
					<gift>false</gift>
				</listingInfo>
				<returnsAccepted>true</returnsAccepted>
				<condition>
					<conditionId>1000</conditionId>
					<conditionDisplayName>New</conditionDisplayName>
				</condition>
			</item>
		</searchResult>
		<paginationOutput>
			<pageNumber>1</pageNumber>
			<entriesPerPage>3</entriesPerPage>
			<totalPages>142375</totalPages>
			<totalEntries>427124</totalEntries>
		</paginationOutput>
		<itemSearchURL>http://www.ebay.com/sch/i.html?_nkw=iPhone+red&amp;_ddo=1&amp;_ipg=3&amp;_pgn=1</itemSearchURL>
	</findItemsAdvancedResponse>
	*/

	public class FindItemsAdvancedRequest : EbayFindingRequest
	{
		/// <summary>
		/// Parameters may be null. In that case AddParameters adds nothing, and the request body
		/// holds an empty findItemsAdvancedRequest element.
		/// </summary>
		public FindItemsAdvancedRequest(FindingParameters parameters = null)
		{
			soaOperationName = SoaOperation.findItemsAdvanced.ToString();
			ResponseClass = typeof(FindItemsAdvancedResponse);

			Parameters = parameters;

		}

		public FindingParameters Parameters {get;set;}

		/// <summary>
		/// The base call has to run first, because it creates _soapBodyNode, which the request node
		/// is appended to.
		/// </summary>
		internal override void BuildRequest ()
		{
			base.BuildRequest ();

			string ns = _serviceNS.ToString();
			// The element name is the operation name plus "Request". For example,
			// findItemsAdvanced becomes findItemsAdvancedRequest.
			XElement requestNode = new XElement(XName.Get(soaOperationName + "Request", ns));

			AddParameters(requestNode, Parameters);
			    
			_soapBodyNode.Add(requestNode);
		}

		/// <summary>
		/// Builds a search that carries a fixed keyword, so the postal code is the only input that
		/// varies.
		/// </summary>
		public static FindItemsAdvancedRequest GetPostalCodeTestRequest(String postalCode)
		{
			return new FindItemsAdvancedRequest(new FindingParameters() { BuyerPostalCode = postalCode , Keywords = "postalCodeTestQuery" });
		}

	}
}
