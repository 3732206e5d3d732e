/*
 * FilterCategory groups ItemCell options under a title. Assigning the list hooks each item's
 * OnSelectionChanged, so selecting any item re-raises the CategoryItemsList notification and the
 * bound view refreshes. Filters carries the chosen criteria as plain lists, date strings and a
 * premium range.
 */
using System;
using System.Collections.Generic;
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public class FilterCategory : BaseModel
    {
        private string categoryTitle;
        public string CategoryTitle
        {
            get
            {
                return categoryTitle;
            }
            set
            {
                categoryTitle = value;
                OnPropertyChanged("CategoryTitle");
            }
        }

        private List<ItemCell> categoryItemsList;
        public List<ItemCell> CategoryItemsList
        {
            get
            {
                return categoryItemsList;
            }
            set
            {
                categoryItemsList = value;
                OnPropertyChanged("CategoryItemsList");

                // Removing the handler before adding it keeps reassigning the same list from
                // attaching a second handler. Removing a handler that is not attached does
                // nothing.
                categoryItemsList.ForEach(item =>
                {
                    item.OnSelectionChanged -= CategoryItem_OnSelectionChanged;

                    item.OnSelectionChanged += CategoryItem_OnSelectionChanged;
                });
            }
        }

        public bool IsMultiSelectionAllowed { get; set; }
        public FilterCategory()
        {
            // Multi-selection is on by default.
            IsMultiSelectionAllowed = true;
        }

        private void CategoryItem_OnSelectionChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("CategoryItemsList");
        }
    }

    public class Filters
    {
        public List<string> CategoryFilter { get; set; }

        public List<string> SearchFilter { get; set; }

        /// <summary>
        /// Dates are strings, so their format is whatever the caller writes.
        /// </summary>
        public string StartDate { get; set; }

        public string EndDate { get; set; }

        public double MinPremium { get; set; }

        public double MaxPremium { get; set; }
    }
}
