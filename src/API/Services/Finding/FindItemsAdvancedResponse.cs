/*
 * Turns a findItemsAdvanced reply into objects. It runs only after the base setup has reported
 * that content is ready, and it reads paging, items and both histogram lists from the same content
 * node.
 */
using System.Collections.Generic;
using eBay.Common.eBay.API.Support;
using eBay.Common.eBay.API.Models;
using eBay.Common.eBay.API.Services.Base;
using eBay.Common.eBay.API.Models.Finding;

namespace eBay.Common.eBay.API.Services.Finding
{
	public class FindItemsAdvancedResponse : EbayFindingResponse
	{
		public PagedResults<FindingItem> Results { get; set; }
		public List<CategoryHistogram> CategoryHistogramList { get; set; }
		public List<ConditionHistogram> ConditionHistogramList { get; set; }

		internal override void SetupFromResponse()
		{
			base.SetupFromResponse();

			if (IsContentReady())
			{
				ProcessResponse();
			}
		}

		private void ProcessResponse()
		{
			Results = ToPagedResults<FindingItem>(contentNode, null);
			// If paging cannot be read, Results stays null, and the items and both histogram lists
			// are then left unset.
			if (Results != null)
			{
				Results.Items = ToFindingItemList(contentNode);
				CategoryHistogramList = ToCategoryHistogramList(contentNode);
				ConditionHistogramList = ToConditionHistogramList(contentNode);
			}
		}
	}
}
