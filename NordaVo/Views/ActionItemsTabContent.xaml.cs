/*
 * A tab content view that exposes its custom scroll view and passes scroll notifications on to
 * outside subscribers.
 */
using NordaVo.Utilities;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionItemsTabContent : ContentView
    {
        public ActionItemsTabContent()
        {
            InitializeComponent();
        }

        public event System.EventHandler<ScrolledEventArgs> ContentScrolled;
        private void OnContentScrolled(object sender, ScrolledEventArgs e)
        {
            // Raising is skipped when nobody has subscribed, and the incoming sender and arguments
            // pass through unchanged.
            ContentScrolled?.Invoke(sender, e);
        }

        /// <summary>
        /// Gives callers direct access to the scrollView element.
        /// </summary>
        public Controls.CustomScrollView ContentScrollView { get { return scrollView; } }
    }
}
