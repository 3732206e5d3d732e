/*
 * Wraps a search entry that forwards cancel taps to subscribers, widens or narrows the entry by
 * animation, and passes each text change to the bound view model's search.
 */
using System;
using NordaVo.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchEntryLayout : ContentView
    {
        public Entry SearchEntry => searchEntry.TextEntry;

        public SearchEntryLayout()
        {
            InitializeComponent();
        }

        public event EventHandler CancelSearchTapped;
        private void OnCancelClicked(object sender, EventArgs e)
        {
            this.CancelSearchTapped?.Invoke(sender, e);
        }

        // Animations
        public void AnimateSearchEntry(bool isOpen = true)
        {
            // Opening grows the width from 90 to screen width minus 70, and closing reverses it;
            // for example, on a 400-wide screen the width goes from 90 to 330.
            int start = isOpen ? 90 : App.ScreenWidth - 70;
            int end = isOpen ? App.ScreenWidth - 70 : 90;

            Animation animation = new Animation(v => searchEntry.WidthRequest = v, start, end, Easing.Linear);
            animation.Commit(searchEntry, "Search", 16, 200);
        }

        private async void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Does nothing unless the binding context is a BaseViewModel.
            var viewModel = this.BindingContext as BaseViewModel;
            if (viewModel != null)
                await viewModel.GetSearchResults(e.NewTextValue);
        }
    }
}
