/*
 * Models one category node in a histogram tree, holding its hit count, child categories and level,
 * and can search a list of such trees for a category id.
 */
using System.Collections.Generic;

namespace eBay.Common.eBay.API.Models.Finding
{
    public class CategoryHistogram
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public int ItemHitCount { get; set; }
        public List<CategoryHistogram> Children { get; set; }

        public int Level { get; set; }

        public CategoryHistogram() { }

        // -------------------------------------------------------------------------------------------
        public static CategoryHistogram FindCategoryHistogram(List<CategoryHistogram> inList, string inID)
        {
            if (inList == null || inID == null)
                return null;

            // Each list is scanned in full before any descent, and then subtrees are searched in
            // list order. A match at the current level therefore wins over a nested one, and the
            // first match found is returned.
            foreach (var item in inList)
            {
                if (item.Id == inID)
                    return item;
            }

            // Iterate item's children here
            foreach (var item in inList)
            {
                if (item.Children != null && item.Children.Count > 0)
                {
                    var histo = FindCategoryHistogram(item.Children, inID);
                    if (histo != null)
                        return histo;
                }
            }

            return null;
        }
    }
}
