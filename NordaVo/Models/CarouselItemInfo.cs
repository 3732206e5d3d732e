using Microsoft.Maui.Controls;

namespace NordaVo.Models
{
    /// <summary>
    /// Carousel item info.
    /// </summary>
    public class CarouselItemInfo : BaseModel
    {
        #region Private Variables
        /// <summary>
        /// Only the five properties backed by these fields notify. Position, Title,
        /// ContentScrollView and CurrentScrollY are plain and don't refresh bound views.
        /// </summary>
        private ContentView carouselItemTemplate;
        private double tabWidth;
        private bool isSelected;
        private string tabContentCount;
        /// <summary>
        /// Backs AcessibilityHelpText. Bindings must use that property spelling, because nameof
        /// raises the change under it.
        /// </summary>
        private string accessibilityHelpText;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        public int Position { get; set; }
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        public string Title { get; set; }
        /// <summary>
        /// Gets or sets the content scroll view.
        /// </summary>
        public ScrollView ContentScrollView { get; set; }
        /// <summary>
        /// Gets or sets the current scroll y.
        /// </summary>
        public double CurrentScrollY { get; set; }
        /// <summary>
        /// Gets or sets the carousel item template.
        /// </summary>
        public ContentView CarouselItemTemplate
        {
            get => carouselItemTemplate;
            set
            {
                carouselItemTemplate = value;
                // Raised on every set, including when the same view is assigned again.
                OnPropertyChanged(nameof(CarouselItemTemplate));
            }
        }
        /// <summary>
        /// Gets or sets the width of the tab.
        /// </summary>
        public double TabWidth
        {
            get => tabWidth;
            set
            {
                tabWidth = value;
                OnPropertyChanged(nameof(TabWidth));
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                // Selection is per item; nothing here clears other items when this one becomes
                // selected.
                isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        /// <summary>
        /// Gets or sets the tab content count.
        /// </summary>
        public string TabContentCount
        {
            get => tabContentCount;
            set
            {
                // The count is held as text and shown as given; no number formatting happens here.
                tabContentCount = value;
                OnPropertyChanged(nameof(TabContentCount));
            }
        }
        /// <summary>
        /// Gets or sets the acessibility help text.
        /// </summary>
        public string AcessibilityHelpText
        {
            get => accessibilityHelpText;
            set
            {
                accessibilityHelpText = value;
                OnPropertyChanged(nameof(AcessibilityHelpText));
            }
        } 
        #endregion
    }
}
