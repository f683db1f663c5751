/*
 * Response to removing items from the didn't-win list. It has no fields of its own; the outcome is
 * read only through the base error handling that it configures.
 */
using System;
using System.Xml.Linq;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;

namespace eBay.Common.eBay.API.Services.MyEbayApplication
{
	/*Example response xml:
	 * <?xml version="1.0" encoding="UTF-8"?>
	<removeFromDidntWinListResponse xmlns="http://www.ebay.com/marketplace/mobile/v1/services">
		<ack>Success</ack>
	</removeFromDidntWinListResponse>
	 */
	public class RemoveFromDidntWinListResponse : EbaySoaResponse
	{
		/// <summary>
		/// The namespace must match the reply's xmlns, or its elements will not be found.
		/// </summary>
		public RemoveFromDidntWinListResponse()
			: base(XNamespace.Get("http://www.ebay.com/marketplace/mobile/v1/services"))
		{
		}
		/// <summary>
		/// Error elements are parsed with the Flavor1 parser.
		/// </summary>
		internal override ApiError ProcessErrorNode(XElement node)
		{
			return ProcessErrorNode_Flavor1(node);
		}
		/// <summary>
		/// The error description is built by passing MEA to the base ErrorCodeDescription.
		/// </summary>
		public override String ErrorCodeDescription()
		{
			return ErrorCodeDescription("MEA");
		}

	}
}
