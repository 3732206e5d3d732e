/*
 * Holds the state of one carousel tab. The five properties with backing fields call
 * OnPropertyChanged with their own names, so width, selection, count, help text and template
 * changes reach the view. Position, Title, ContentScrollView and CurrentScrollY are plain
 * properties and do not notify.
 */
using Xamarin.Forms;
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public class CarouselItemInfo : BaseModel
    {
        private ContentView carouselItemTemplate;
        private double tabWidth;
        private bool isSelected;
        private string tabContentCount;
        private string accessibilityHelpText;

        public int Position { get; set; }
        public string Title { get; set; }
        public ScrollView ContentScrollView { get; set; }
        /// <summary>
        /// A stored value that nothing in this class reads from ContentScrollView or writes to it;
        /// callers must keep it current.
        /// </summary>
        public double CurrentScrollY { get; set; }
        public ContentView CarouselItemTemplate
        {
            get
            {
                return carouselItemTemplate;
            }
            set
            {
                carouselItemTemplate = value;
                OnPropertyChanged("CarouselItemTemplate");
            }
        }

        public double TabWidth
        {
            get
            {
                return tabWidth;
            }
            set
            {
                tabWidth = value;
                OnPropertyChanged("TabWidth");
            }
        }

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
            }
        }

        /// <summary>
        /// A string, so the count is shown as text exactly as the caller formats it.
        /// </summary>
        public string TabContentCount
        {
            get
            {
                return tabContentCount;
            }
            set
            {
                tabContentCount = value;
                OnPropertyChanged("TabContentCount");
            }
        }

        /// <summary>
        /// The property is spelled AcessibilityHelpText, and the notification string uses the same
        /// spelling. Bindings must use it, and renaming only one of the two would stop updates.
        /// </summary>
        public string AcessibilityHelpText
        {
            get
            {
                return accessibilityHelpText;
            }
            set
            {
                accessibilityHelpText = value;
                OnPropertyChanged("AcessibilityHelpText");
            }
        }
    }
}
