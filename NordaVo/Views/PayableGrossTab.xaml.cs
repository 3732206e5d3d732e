/*
 * Code-behind for a tab wrapping a GrossCommissionsLayout, exposing it and its scroll view and
 * re-raising scroll events to listeners.
 */
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PayableGrossTab
    {
        public ScrollView ContentScrollView => grossLayout.ContentScrollView;

        public GrossCommissionsLayout PayableGrossLayout => grossLayout;

        public event EventHandler<ScrolledEventArgs>? ContentScrolled;
            
        public PayableGrossTab()
        {
            InitializeComponent();
        }

        private void OnContentScrolled(object sender, ScrolledEventArgs e)
        {
            // Keeps the original sender rather than this tab; skipped when nobody subscribed.
            ContentScrolled?.Invoke(sender, e);
        }

    }
}
