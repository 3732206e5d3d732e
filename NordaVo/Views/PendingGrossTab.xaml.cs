/*
 * Mirrors PayableGrossTab: wraps a GrossCommissionsLayout, exposes it and its scroll view, and
 * re-raises its scroll events for listeners.
 */
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingGrossTab
    {
        public ScrollView ContentScrollView => grossLayout.ContentScrollView;   
        
        public GrossCommissionsLayout PendingGrossLayout => grossLayout;
        
        public event EventHandler<ScrolledEventArgs>? ContentScrolled;
        
        public PendingGrossTab()
        {
            InitializeComponent();
        }
        
        private void OnContentScrolled(object sender, ScrolledEventArgs e)
        {
            // Forwards the original sender and arguments unchanged; does nothing without
            // subscribers.
            ContentScrolled?.Invoke(sender, e);
        }
    }
}
