/*
 * Represents a saved search: its identifier, name, email setting, creation date, frequency and
 * keywords, plus the finding parameters that define the query. Instances are built empty, from a
 * name and parameters, or by copying another saved search. specialCompare decides whether two
 * entries denote the same search.
 */
using System;

using eBay.Common.eBay.API.Models.Finding;

namespace eBay.Common.eBay.API.Models
{
    public class FavoriteSearch
    {
        public string SearchId { get; set; }
        public string SearchName { get; set; }
        public bool EmailMe { get; set; }
        public DateTime? CreateDate { get; set; }
        public string SearchFrequency { get; set; }
        public string QueryKeywords { get; set; }

        public string DisplayName { get; set; }

        public FindingParameters Parameters { get; set; }


        public FavoriteSearch() { }

        // -----------------------------------------------------------------------------------------------------
        public FavoriteSearch(string inName, bool inEmailMe, FindingParameters inParameters)
        {
            // A search built from parameters has no id, creation date or frequency yet.
            // inParameters must be non-null because its Keywords are read, and DisplayName starts
            // out equal to the name.
            SearchId = null;
            SearchName = inName;
            EmailMe = inEmailMe;
            CreateDate = null;
            SearchFrequency = null;
            QueryKeywords = inParameters.Keywords;

            DisplayName = inName;

            // Only copy the parameters shallow here.
            Parameters = inParameters;
        }

        // -----------------------------------------------------------------------------------------------------
        public FavoriteSearch(FavoriteSearch inFavorite)
        {
            // Copy ignores null, so new FavoriteSearch(null) yields an instance with every field
            // at its default.
            Copy(inFavorite);
        }

        // -----------------------------------------------------------------------------------------------------
        public void Copy(FavoriteSearch inFavorite)
        {
            if (inFavorite != null)
            {
                SearchId = inFavorite.SearchId;
                SearchName = inFavorite.SearchName;
                EmailMe = inFavorite.EmailMe;
                CreateDate = inFavorite.CreateDate;
                SearchFrequency = inFavorite.SearchFrequency;
                QueryKeywords = inFavorite.QueryKeywords;
                DisplayName = inFavorite.DisplayName;
                // Parameters is assigned directly rather than rebuilt, matching the shallow
                // handling in the name-based constructor.
                Parameters = inFavorite.Parameters;
            }
        }

        // -----------------------------------------------------------------------------------------------------
        public bool specialCompare(FavoriteSearch inSearch)
        {
            // Ids decide the match when both sides have one, and names are compared only if either
            // id is null. If neither pair is complete, the searches count as equal; for example,
            // id "7" against no id with the same name returns true. A null inSearch throws.
            if (SearchId != null && inSearch.SearchId != null)
            {
                if (SearchId != inSearch.SearchId)
                    return false;
            }
            else if (SearchName != null && inSearch.SearchName != null)
            {
                if (SearchName != inSearch.SearchName)
                    return false;
            }
            return true;
        }
    }
}
