using System.Collections.Generic;
using System.Linq;

namespace eBay.Common.eBay.API.Models
{
    /// <summary>
    /// A simple model class to everything to do with paging information returned
    /// by eBay. Useful if you need a paged result from eBay in which you need to
    /// track the number of calls.
    /// </summary>
    public class PagedResults<T>
    {
        /// <summary>
        /// The declared number of entries per page.
        /// </summary>
        public int EntriesPerPage { set; get; }

        /// <summary>
        /// The page number intended for this request.
        /// </summary>
        public int PageNumber { set; get; }

        /// <summary>
        /// The total number of entries available for paging purposes.
        /// </summary>
        public int TotalEntries { set; get; }

        /// <summary>
        /// The total number of calls to eBay the client has to make.
        /// </summary>
        public int TotalPages { set; get; }

        /// <summary>
        /// Returns false when there are no more pages to get from eBay.
        /// </summary>
        public bool HasMoreItems
        {
            // PageNumber is compared directly against TotalPages, so it must be 1-based. Page 3 of
            // 3 gives false, and page 2 of 3 gives true.
            get
            {
                if (this.TotalPages > this.PageNumber)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Contains a valid result. Specific the result by using the generic
        /// when instantiating this class.
        /// </summary>
        public List<T> Items { set; get; }
    }
}
