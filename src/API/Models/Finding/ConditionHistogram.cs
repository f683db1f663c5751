/*
 * Represents one item-condition filter option with an id, a name, a hit count and a selection flag
 * whose setter goes through BindableBase's SetProperty. Instances are built empty, from an id and
 * name, or as copies, and each constructor calls Init first. DeepCompare checks identity fields
 * and selection, and GetSelectedIds reduces a list of options to the ids of the selected ones.
 */
using System.Collections.Generic;

using eBay.Common.Shared.Models;

namespace eBay.Common.eBay.API.Models.Finding
{
    public class ConditionHistogram : BindableBase
    {
        public ConditionHistogram() { Init(); }

        // -----------------------------------------------------------------------------------------------------
        public ConditionHistogram(ConditionHistogram inConditionHistogram)
        {
            Init();
            // Copy skips null, so copying null leaves the instance exactly as Init left it.
            Copy(inConditionHistogram);
        }

        // -----------------------------------------------------------------------------------------------------
        public ConditionHistogram(string inId, string inName)
        {
            Init();
            Id = inId;
            Name = inName;
        }

        // -----------------------------------------------------------------------------------------------------
        public void Init()
        {
            // Empty since there aren't any optional values at the moment
        }

        // -----------------------------------------------------------------------------------------------------
        public void Copy(ConditionHistogram inConditionHistogram)
        {
            if (inConditionHistogram != null)
            {
                Id = inConditionHistogram.Id;
                Name = inConditionHistogram.Name;
                ItemHitCount = inConditionHistogram.ItemHitCount;
                // Unlike the plain auto-properties, IsSelected is set through its setter and so
                // through SetProperty.
                IsSelected = inConditionHistogram.IsSelected;
            }
        }

        // -----------------------------------------------------------------------------------------------------
        public bool DeepCompare(ConditionHistogram inConditionHistogram)
        {
            // ItemHitCount is not compared, so two options that differ only in count are equal. A
            // null argument fails at the Id access.
            if (this == inConditionHistogram) { return true; } // Same object
            if (Id != inConditionHistogram.Id) return false;    // String compare
            if (Name != inConditionHistogram.Name) return false;    // String compare
            if (IsSelected != inConditionHistogram.IsSelected) return false;
            return true;
        }

        // -----------------------------------------------------------------------------------------------------
        public static List<string> GetSelectedIds(List<ConditionHistogram> inList)
        {
            if (inList == null) return null;

            var results = new List<string>();
            foreach (var item in inList)
            {
                if (item.IsSelected)
                    results.Add(item.Id);
            }

            // Both a null list and a list with nothing selected give null; for example, three
            // options with none selected return null, not an empty list.
            return results.Count == 0 ? null : results;
        }

        // -----------------------------------------------------------------------------------------------------
        public string Id { get; set; }
        public string Name { get; set; }
        public int ItemHitCount { get; set; }

        public string NameAndCount
        {
            get
            {
                string nameCount = null;
                // A null or empty Name comes back unchanged, and a count of zero or less shows the
                // name alone. For example, "Used" with 1500 hits gives "Used (1,500)" under an
                // English culture.
                if (string.IsNullOrEmpty(Name)) return Name;

                nameCount = Name;
                if (ItemHitCount > 0)
                {
                    nameCount = string.Format("{0} ({1})", Name, ItemHitCount.ToString("N0"));
                }
                return nameCount;
            }
        }

        private bool _isSelected;
        /// <summary>
        /// The literal "IsSelected" is the property name handed to SetProperty.
        /// </summary>
        public bool IsSelected { get { return _isSelected; } set { SetProperty(ref _isSelected, value, "IsSelected"); } }
    }
}
