/*
 * Holds one page of results and derives from its page counts whether another page exists. The
 * items are copied on construction, and NextPageNumber and HasMoreItems are computed once from the
 * current page number and the total number of pages.
 */
using System.Collections.Generic;

namespace eBay.Common.Shared.Models
{
    public class PagedCollection<T> 
    {
        public const int DefaultPageSize = 50;

        public int PageSize { get; private set; }
        public bool HasMoreItems { get; set; }
        public int NextPageNumber { get; set; }
      

        public PagedCollection(IList<T> items, int pageNumber, int totalNumberOfPages, int totalNumberOfEntries)
        {
            // Uses DefaultPageSize, 50, regardless of how many items were passed.
            this.InitPageCollection(pageNumber, DefaultPageSize, totalNumberOfEntries, totalNumberOfPages, items);
        }

        public PagedCollection(IList<T> items, int pageNumber, int totalNumberOfPages, int totalNumberOfEntries, int pageSize)
        {
            // The call passes entries before pages, the reverse of the constructor's own parameter
            // order. That order matches InitPageCollection's parameters.
            this.InitPageCollection(pageNumber, pageSize, totalNumberOfEntries, totalNumberOfPages, items);
        }

        private void InitPageCollection(int pageNumber, int pageSize, int totalNumberOfEntries, int totalNumberOfPages, IList<T> items)
        {
            this.CurrentPageNumber = pageNumber;
            this.TotalNumberOfEntries = totalNumberOfEntries;
            this.TotalNumberOfPages = totalNumberOfPages;
            // Reads items.Count, so items must not be null.
            this.CurrentItemCount = items.Count;
            this.PageSize = pageSize;
            // Copied into a new list, so later changes to the caller's list do not show here.
            this.Items = new List<T>(items);

            // Page 2 of 5 gives NextPageNumber 3 and HasMoreItems true. Page 5 of 5, or page 6 of
            // 5, gives NextPageNumber equal to the current page and HasMoreItems false. The
            // else-if catches every case the first test rejects.
            if (this.TotalNumberOfPages > this.CurrentPageNumber)
            {
                this.NextPageNumber = this.CurrentPageNumber + 1;
                this.HasMoreItems = true;
            }
            else if (this.TotalNumberOfPages <= this.CurrentPageNumber)
            {
                this.NextPageNumber = this.CurrentPageNumber;
                this.HasMoreItems = false;
            }
        }

        public int CurrentPageNumber { get; set; }

        public int CurrentItemCount { get; set; }

        public List<T> Items { get; set; }

        public int TotalNumberOfPages { get; set; }

        public int TotalNumberOfEntries { get; set; }

    }
}
