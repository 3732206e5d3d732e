using System;
using System.Collections.Generic;

namespace NordaVo.Models
{
    /// <summary>
    /// Filter category.
    /// </summary>
    public class FilterCategory : BaseModel
    {
        #region Private Variables
        private string categoryTitle;
        private List<ItemCell> categoryItemsList;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the category title.
        /// </summary>
        public string CategoryTitle
        {
            get => categoryTitle;
            set
            {
                categoryTitle = value;
                OnPropertyChanged(nameof(CategoryTitle));
            }
        }
        /// <summary>
        /// Gets or sets the category items list.
        /// </summary>
        public List<ItemCell> CategoryItemsList
        {
            get => categoryItemsList;
            set
            {
                categoryItemsList = value;
                OnPropertyChanged(nameof(CategoryItemsList));
                //Added signout while item selection changed to hide the selection indicator while collapsing menu item.
                categoryItemsList.ForEach(item =>
                {
                    // Unsubscribing first means reassigning a list that shares items won't attach
                    // the handler twice and raise the change twice per selection.
                    item.OnSelectionChanged -= OnItemSelectionChanged;
                    item.OnSelectionChanged += OnItemSelectionChanged;
                });
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is multi selection allowed.
        /// </summary>
        public bool IsMultiSelectionAllowed { get; set; }
        #endregion

        #region Constructor
        public FilterCategory()
        {
            // Multi-selection is on unless a caller turns it off.
            IsMultiSelectionAllowed = true;
        } 
        #endregion

        #region Methods
        /// <summary>
        /// Any item's selection re-raises CategoryItemsList, so bindings on the whole list
        /// re-evaluate on each IsSelected set.
        /// </summary>
        private void OnItemSelectionChanged(object sender, EventArgs e) => OnPropertyChanged(nameof(CategoryItemsList));
        #endregion
    }
}
