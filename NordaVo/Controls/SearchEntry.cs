/*
 * A search box view that keeps its SearchValue bindable property and an inner entry's text in step
 * both ways, and hands a results collection to an inner list. Edits in the entry update
 * SearchValue and are re-raised as SearchEntryTextChanged, while a bound SearchValue is pushed
 * back into the entry. Taps on result items are forwarded as SearchResultItemSelected.
 */
using System;
using System.Collections;
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchEntry : ContentView
    {
        #region Bindable Properties
        /// <summary>
        /// Two-way by default, so text typed in the entry flows back to whatever property is bound
        /// here.
        /// </summary>
        public static readonly BindableProperty SearchValueProperty = BindableProperty.Create(
            propertyName: "SearchValue",
            returnType: typeof(string),
            declaringType: typeof(SearchEntry),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay);

        public string SearchValue
        {
            get => (string)GetValue(SearchValueProperty);
            set => SetValue(SearchValueProperty, value);
        }

        public static readonly BindableProperty SearchResultsProperty = BindableProperty.Create(
            propertyName: "SearchResults",
            returnType: typeof(IEnumerable),
            declaringType: typeof(SearchEntry),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public IEnumerable SearchResults
        {
            get => (IEnumerable)GetValue(SearchResultsProperty);
            set => SetValue(SearchResultsProperty, value);
        }
        #endregion

        public SearchEntry()
        {
            InitializeComponent();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == SearchValueProperty.PropertyName)
            {
                // A null SearchValue is shown as an empty entry.
                entry.Text = SearchValue ?? string.Empty;
            }

            if (propertyName == SearchResultsProperty.PropertyName)
            {
                searchResultsList.ItemSource = SearchResults;
            }
        }

        public event EventHandler<TextChangedEventArgs> SearchEntryTextChanged;

        private void OnSearchEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            // Ends the round trip: writing SearchValue sets entry.Text again, which can raise this
            // handler with equal old and new text.
            if (e.OldTextValue == e.NewTextValue)
            {
                return;
            }

            SearchValue = e.NewTextValue ?? string.Empty;

            // The forwarded new text is SearchValue, so a null NewTextValue reaches subscribers as
            // an empty string.
            SearchEntryTextChanged?.Invoke(this, new TextChangedEventArgs(e.OldTextValue, SearchValue));
        }

        private void OnClearIconClicked(object sender, EventArgs e)
        {
            // Only the entry is cleared here; SearchValue follows when the entry raises its
            // text-changed event.
            entry.Text = string.Empty;
        }

        public event EventHandler<TappedEventArgs> SearchResultItemSelected;

        private void OnSearchResultItemSelected(object sender, TappedEventArgs e)
        {
            SearchResultItemSelected?.Invoke(this, e);
        }
    }
}
