/*
 * A selectable cell for filter and date lists. Its IsSelected setter calls OnPropertyChanged and
 * then fires OnSelectionChanged, which FilterCategory listens to in order to refresh its list.
 */
using System;
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public class ItemCell : BaseModel
    {
        private bool isSelected;
        private bool isDisabled;
        public event EventHandler OnSelectionChanged;

        public int Index { get; set; }
        public ItemCellType ItemCellType { get; set; }
        public string Text { get; set; }

        public string TextColor { get; set; }
        public string BackgroundColor { get; set; }
        public string BorderColor { get; set; }
        public string FontFamily { get; set; }
        public bool IsIndicateCurrentDate { get; set; }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
                OnPropertyChanged("IsSelected");
                // Fires after the property notification, on every assignment, even when the value
                // is unchanged. The null-conditional call makes an item without subscribers work.
                OnSelectionChanged?.Invoke(this, new EventArgs());
            }
        }

        public bool IsDisabled
        {
            get
            {
                return isDisabled;
            }
            set
            {
                isDisabled = value;
                OnPropertyChanged("IsDisabled");
            }
        }

        /// <summary>
        /// Leaves every property at its default, including an empty Text.
        /// </summary>
        public ItemCell()
        {

        }
        /// <summary>
        /// ItemCellType defaults to Category when no type is given.
        /// </summary>
        public ItemCell(string text, ItemCellType itemType = ItemCellType.Category)
        {
            Text = text;
            ItemCellType = itemType;
        }
    }
}
