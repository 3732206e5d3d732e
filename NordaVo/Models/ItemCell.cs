using System;
using Microsoft.Maui.Graphics;

namespace NordaVo.Models
{
    /// <summary>
    /// Item cell
    /// </summary>
    public class ItemCell : BaseModel
    {
        #region Private Variables
        /// <summary>
        /// Only IsSelected and IsDisabled notify. Index, Text, the colors and CellSize don't
        /// refresh bound views when changed after binding.
        /// </summary>
        private bool isSelected;
        private bool isDisabled;
        #endregion

        #region Custom Events
        /// <summary>
        /// Occurs when on selected change.
        /// </summary>
        public event EventHandler OnSelectionChanged;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the index.
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// Gets or sets the type of the item cell.
        /// </summary>
        public ItemCellType ItemCellType { get; set; }
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Gets or sets the text color.
        /// </summary>
        public string TextColor { get; set; }
        /// <summary>
        /// Gets or sets the color of the background.
        /// </summary>
        public string BackgroundColor { get; set; }
        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        public string BorderColor { get; set; }
        /// <summary>
        /// Gets or sets the font family.
        /// </summary>
        public string FontFamily { get; set; }
        /// <summary>
        /// Gets or sets the size of the cell.
        /// </summary>
        public double CellSize { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is indicate current date.
        /// </summary>
        public bool IsIndicateCurrentDate { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
                // Fires on every set, even with an unchanged value. FilterCategory subscribes here
                // to re-raise its list change.
                OnSelectionChanged?.Invoke(this, new EventArgs());
            }
        } 
        /// <summary>
        /// Gets or sets a value indicating whether this instance is disabled.
        /// </summary>
        public bool IsDisabled
        {
            get => isDisabled;
            set
            {
                isDisabled = value;
                // Disabling doesn't clear IsSelected; the two flags are independent.
                OnPropertyChanged(nameof(IsDisabled));
            }
        } 
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:NordaVo.Models.ItemCell"/> class.
        /// </summary>
        public ItemCell()
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="T:NordaVo.Models.ItemCell"/> class.
        /// </summary>
        /// <param name="text">Text.</param>
        /// <param name="itemType">Item type.</param>
        public ItemCell(string text, ItemCellType itemType = ItemCellType.Category)
        {
            Text = text;
            // Category is the type when none is given. Index, the colors and CellSize keep their
            // defaults.
            ItemCellType = itemType;
        } 
        #endregion
    }
}
