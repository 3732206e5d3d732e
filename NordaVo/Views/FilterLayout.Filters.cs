/*
 * Shows a list of filter options and tracks the chosen one in SelectedFilter. Lists with fewer
 * than five items appear as a segmented control, and longer lists, or any list under the "Put your
 * currency" title, appear as a picker. Setting FilterArray rebuilds the view through
 * OnPropertyChanged and InitFilter. Setting TitleName pushes text straight into the titleName
 * label, and InitFilter reads that label to pick currency mode, so TitleName has to be set before
 * FilterArray. User choices raise OnUpdateUserSelectedFilter with a flag that is true when the
 * first option was chosen.
 */
namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class FilterLayout : ContentView 
{
    public static readonly BindableProperty FilterArrayProperty =
        BindableProperty.Create(
            nameof(FilterArray),
            typeof(object[]),
            typeof(FilterLayout),
            null);


    public object[] FilterArray
    {
        get => (object[])GetValue(FilterArrayProperty);
        set => SetValue(FilterArrayProperty, value);
    }

    public static readonly BindableProperty SelectedFilterProperty =
            BindableProperty.Create(
                nameof(SelectedFilter),
                typeof(string),
                typeof(FilterLayout),
                default(string));


    public event EventHandler<UserSelectedFilterArgs> OnUpdateUserSelectedFilter;



    public string SelectedFilter
    {
        get => (string)GetValue(SelectedFilterProperty);
        set => SetValue(SelectedFilterProperty, value);
    }

    public static readonly BindableProperty TitleNameProperty = BindableProperty.Create(nameof(TitleName), typeof(string), typeof(FilterLayout), propertyChanged: OnTitleNameChanged);

    public string TitleName
    {
        get => (string)GetValue(TitleNameProperty);
        set => SetValue(TitleNameProperty, value);
    }


    public FilterLayout()
	{
		InitializeComponent();
        // Binds the label to this view so that its bindings resolve against this view's own
        // properties.
        titleName.BindingContext = this;
    }


    private void InitFilter()
    {
        try
        {
            if (FilterArray != null)
            {
                // Currency mode depends on the label text, which OnTitleNameChanged sets; if
                // FilterArray arrives first, the generic branch runs instead.
                if (titleName.Text == "Put your currency")
                {
                    var DefaultCurrency = ExchangeCurrencyHelper.GetCurrencyData();
                    // The cast requires FilterArray to hold ExchangeRateCurrency values, and any
                    // other array throws into the catch below. If no item matches the stored
                    // currency, FirstOrDefault returns the enum's default value.
                    string SelectCurrency = ((EnumHelper.ExchangeRateCurrency[])FilterArray).FirstOrDefault(x => x.ToString() == DefaultCurrency).ToString();

                    filterSeg.IsVisible = false;
                    filterPicker.IsVisible = true;
                    filterPicker.ItemsSource = FilterArray;
                    filterPicker.SelectedItem = FilterArray.FirstOrDefault(x => x?.ToString() == SelectCurrency);

                    // An empty stored currency or the "Currency" value falls back to the matched
                    // enum text; any other value is used as stored.
                    if (string.IsNullOrEmpty(DefaultCurrency) || DefaultCurrency == "Currency")
                        SelectedFilter = SelectCurrency;
                    else
                        SelectedFilter = DefaultCurrency;


                }
                else
                {
                    // For example, three items show segments, while five items go to the picker.
                    if (FilterArray.Length < 5 )
                    {
                        filterSeg.IsVisible = true;
                        filterPicker.IsVisible = false;
                        filterSeg.KeysAndValues = FilterArray;
                        SelectedFilter = FilterArray[0]?.ToString() ?? "";
                    }
                    else
                    {

                        filterPicker.ItemsSource = FilterArray;
                        filterSeg.IsVisible = false;
                        filterPicker.IsVisible = true;
                        filterPicker.SelectedItem = FilterArray[0];
                        SelectedFilter = FilterArray[0]?.ToString() ?? "";
                    }

                    

                }

            }
        }
        catch (Exception ex)
        {
            CommonMethodHelper.PpdateUserLog("FilterLayout", "InitFilter", ex);
        }
    }

    protected override void OnPropertyChanged(string propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        // Only a change to FilterArray does any work here; changes to SelectedFilter and TitleName
        // fall through.
        if (propertyName == nameof(FilterArray) || propertyName == nameof(SelectedFilter) || propertyName == nameof(TitleName))
        {
            if (propertyName == nameof(FilterArray))
            {
                InitFilter(); // Reinitialize if FilterArray changes
            }
        }
    }

    private static void OnTitleNameChanged(BindableObject bindable, object oldValue, object newValue)
    {
        // Guards against the property changing before the label exists.
        if (bindable is FilterLayout filterLayout && filterLayout.titleName != null)
        {
            filterLayout.titleName.Text = newValue as string ?? ""; // Update Label immediately
        }
    }
    void onSegmentSelected(System.Object sender, System.EventArgs e)
    {
        try
        {
            var firstElement = filterSeg.KeysAndValues.FirstOrDefault();
            // True when the chosen segment's text equals the first key, and that flag drives both
            // EventType and the event argument.
            bool checkValue = Equals(firstElement?.ToString(), filterSeg.SelectedValue.ToString());

            SelectedFilter = filterSeg.SelectedValue.ToString();

            if (checkValue)
            {
                CacheService.EventType = "UserSelect_OneDay";
            }
            else
            {
                CacheService.EventType = "UserSelect_SevenDays";
            }

            OnUpdateUserSelectedFilter?.Invoke(filterSeg, new UserSelectedFilterArgs(checkValue, SelectedFilter));
        }
        catch (Exception ex)
        {
            CommonMethodHelper.PpdateUserLog("FilterLayout", "onSegmentSelected", ex);
        }
    }

    void onTapLayoutTapped(System.Object sender, System.EventArgs e)
    {
        try
        {
            // Tapping the surrounding layout focuses the picker so that its list of choices opens.
            filterPicker.Focus();
        }
        catch (Exception ex)
        {
            CommonMethodHelper.PpdateUserLog("FilterLayout", "LayoutTapped", ex);

        }
    }


    void onPickerSelectedItemChanged(System.Object sender, System.EventArgs e)
    {
        try
        {
            // SelectedFilter is updated before the currency check, so currency mode still records
            // the choice but raises no event.
            SelectedFilter = filterPicker.SelectedItem?.ToString();
            if (titleName.Text == "Put your currency")
            {
                return;
            }

            var firstElement = filterSeg.KeysAndValues.FirstOrDefault();
            // The flag compares the picked item against the first of the segment control's keys,
            // not the picker's items.
            bool checkValue = Equals(firstElement?.ToString(), filterPicker.SelectedItem.ToString());

            OnUpdateUserSelectedFilter?.Invoke(filterPicker, new UserSelectedFilterArgs(checkValue, filterPicker.SelectedItem.ToString()));

        }
        catch (Exception ex)
        {
            CommonMethodHelper.PpdateUserLog("FilterLayout", "onPickerSelectedItemChanged", ex);

        }

    }


}

/// <summary>
/// Carries whether the first option was chosen and the chosen text; the parameterless constructor
/// gives false and an empty string.
/// </summary>
public class UserSelectedFilterArgs : EventArgs
{
    public bool CheckValue { get; set; }
    public string Value { get; set; }
    public UserSelectedFilterArgs()
    {
        CheckValue = false;
        Value = "";
    }
    public UserSelectedFilterArgs(bool checkValue, string value)
    {
        CheckValue = checkValue;
        Value = value;

    }
}
