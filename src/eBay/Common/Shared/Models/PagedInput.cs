/*
 * Wraps a request with the page number and page size to ask for. These default to page 1 and 50
 * entries when a constructor leaves them out.
 */
namespace eBay.Common.Shared.Models
{
    public class PagedInput<T> 
    {
        private int _pageNumber = 1;
        private int _entriesPerPage = 50;

        /// <summary>
        /// Current Page Number requested
        /// </summary>
        public int PageNumber
        {
            get
            {
              return _pageNumber;
            }
            set
            {
                _pageNumber = value;
            }
        }
        /// <summary>
        /// Request call that will be paged
        /// </summary>
        public T Input
        {
            get;
            set;
        }
        /// <summary>
        /// Number of Entries Per page
        /// </summary>
        public int EntriesPerPage
        {
            get
            {
                return _entriesPerPage;
            }
            set
            {
                _entriesPerPage = value;
            }
        }

        public PagedInput(int pageNumber, int entriesPerPage, T input)
        {
            // No range checks are made, so zero or negative values are stored as given.
            _pageNumber = pageNumber;
            _entriesPerPage = entriesPerPage;
            this.Input = input;
        }

        /// <summary>
        /// The page size keeps its default of 50.
        /// </summary>
        public PagedInput(int pageNumber, T input)
        {
            this.PageNumber = pageNumber;
            this.Input = input;
        }

        /// <summary>
        /// Both the page number and the page size keep their defaults, 1 and 50.
        /// </summary>
        public PagedInput(T input)
        {
            this.Input = input;
        }
   
    }
}
