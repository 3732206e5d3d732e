using NordaVo.ViewModel;
using NordaVo.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Autofac;

namespace NordaVo.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchResultLayout : ContentView
    {
        /// <summary>
        /// The XAML binds to the inherited binding context, which must expose the search-result
        /// flags, lists and SearchClickCommand.
        /// </summary>
        public SearchResultLayout()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Impersonate the agent selected from the search result
        /// </summary>
        /// <param name="e">Parameter.</param>
        private async void OnWritingAgentSelected(object sender, TappedEventArgs e)
        {

            //Get the agent which was passed from the ListView
            //through the parameter from custom ListView control.
            WritingAgent agent = e.Parameter as WritingAgent;

            //required checks
            if (agent != null)
            {
                // The handler is wired to CustomListView's ItemSelected, so sender is cast
                // directly; the view model comes from the list's binding context rather than this
                // view's.
                BaseViewModel viewModel = ((Controls.CustomListView)sender).BindingContext as BaseViewModel;
                if (viewModel != null)
                {
                    // Only the agent's UserId is passed; a null agent or a context that isn't a
                    // BaseViewModel skips impersonation silently.
                    await viewModel.ImpersonateAgent(agent.UserId);
                }
            }
        }
    }
}
