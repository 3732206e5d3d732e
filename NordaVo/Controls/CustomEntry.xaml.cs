using System.Windows.Input;
using NordaVo.Models;

namespace NordaVo.Controls;

/// <summary>
/// CustomEntry.xaml.cs: This class represents the logic of Custom Entry control.
/// </summary>
public partial class CustomEntry : ContentView
{
    /// <summary>
    /// The entry type property.
    /// </summary>
    public static readonly BindableProperty EntryTypeProperty = BindableProperty.Create(nameof(EntryType), typeof(CustomEntryType), typeof(CustomEntry), null, BindingMode.OneWay);

    /// <summary>
    /// The fill color property.
    /// </summary>
    public static readonly BindableProperty FillColorProperty = BindableProperty.Create(nameof(FillColor), typeof(Color), typeof(CustomEntry), null, BindingMode.OneWay);

    /// <summary>
    /// The header text property.
    /// </summary>
    public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(CustomEntry), string.Empty, BindingMode.TwoWay);

    /// <summary>
    /// The entry text property.
    /// </summary>
    public static readonly BindableProperty EntryTextProperty = BindableProperty.Create(nameof(EntryText), typeof(string), typeof(CustomEntry), string.Empty, BindingMode.TwoWay);

    /// <summary>
    /// The error text property.
    /// </summary>
    public static readonly BindableProperty ErrorTextProperty = BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(CustomEntry), string.Empty, BindingMode.TwoWay);

    /// <summary>
    /// The picker source property.
    /// </summary>
    public static readonly BindableProperty PickerSourceProperty = BindableProperty.Create(nameof(PickerSource), typeof(List<string>), typeof(CustomEntry), null, BindingMode.OneWay);

    /// <summary>
    /// The keyboard type property.
    /// </summary>
    public static readonly BindableProperty KeyboardTypeProperty = BindableProperty.Create(nameof(KeyboardType), typeof(Keyboard), typeof(CustomEntry), Keyboard.Default, BindingMode.OneWay);

    /// <summary>
    /// The keyboard return type property.
    /// </summary>
    public static readonly BindableProperty KeyboardReturnTypeProperty = BindableProperty.Create(nameof(KeyboardReturnType), typeof(ReturnType), typeof(CustomEntry), ReturnType.Done, BindingMode.OneWay);

    /// <summary>
    /// The autofill entry type property.
    /// </summary>
    public static readonly BindableProperty AutofillEntryTypeProperty = BindableProperty.Create(nameof(AutofillEntryType), typeof(AutofillContentType), typeof(CustomEntry), AutofillContentType.None, BindingMode.TwoWay);

    /// <summary>
    /// The is entry disabled property.
    /// </summary>
    public static readonly BindableProperty IsEntryDisabledProperty = BindableProperty.Create(nameof(IsEntryDisabled), typeof(bool), typeof(CustomEntry), false, BindingMode.TwoWay);

    /// <summary>
    /// The is header fixed property.
    /// </summary>
    public static readonly BindableProperty IsHeaderFixedProperty = BindableProperty.Create(nameof(IsHeaderFixed), typeof(bool), typeof(CustomEntry), false, BindingMode.TwoWay);

    /// <summary>
    /// The is show password allowed property.
    /// </summary>
    public static readonly BindableProperty IsShowPasswordAllowedProperty = BindableProperty.Create(nameof(IsShowPasswordAllowed), typeof(bool), typeof(CustomEntry), false, BindingMode.TwoWay);

    /// <summary>
    /// Gets the text entry.
    /// </summary>
    public BorderlessEntry TextEntry => entry;

    /// <summary>
    /// Gets or sets the entry type.
    /// </summary>
    public CustomEntryType EntryType
    {
        get => (CustomEntryType)GetValue(EntryTypeProperty);
        set => SetValue(EntryTypeProperty, value);
    }

    /// <summary>
    /// Gets or sets the fill color.
    /// </summary>
    public Color FillColor
    {
        get => (Color)GetValue(FillColorProperty);
        set => SetValue(FillColorProperty, value);
    }

    /// <summary>
    /// Gets or sets the header text.
    /// </summary>
    public string HeaderText
    {
        get => (string)GetValue(HeaderTextProperty);
        set => SetValue(HeaderTextProperty, value);
    }

    /// <summary>
    /// Gets or sets the Entry text.
    /// </summary>
    public string EntryText
    {
        get => (string)GetValue(EntryTextProperty);
        set => SetValue(EntryTextProperty, value);
    }

    /// <summary>
    /// Gets or sets the error text.
    /// </summary>
    public string ErrorText
    {
        get => (string)GetValue(ErrorTextProperty);
        set => SetValue(ErrorTextProperty, value);
    }

    /// <summary>
    /// Gets or sets the picker source.
    /// </summary>
    public List<string> PickerSource
    {
        get => (List<string>)GetValue(PickerSourceProperty);
        set => SetValue(PickerSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the keyboard type.
    /// </summary>
    public Keyboard KeyboardType
    {
        get => (Keyboard)GetValue(KeyboardTypeProperty);
        set => SetValue(KeyboardTypeProperty, value);
    }

    /// <summary>
    /// Gets or sets the keyboard return type.
    /// </summary>
    public ReturnType KeyboardReturnType
    {
        get => (ReturnType)GetValue(KeyboardReturnTypeProperty);
        set => SetValue(KeyboardReturnTypeProperty, value);
    }

    /// <summary>
    /// Gets or sets the autofill entry type.
    /// </summary>
    public AutofillContentType AutofillEntryType
    {
        get => (AutofillContentType)GetValue(AutofillEntryTypeProperty);
        set => SetValue(AutofillEntryTypeProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this is entry disabled.
    /// </summary>
    public bool IsEntryDisabled
    {
        get => (bool)GetValue(IsEntryDisabledProperty);
        set => SetValue(IsEntryDisabledProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this is header fixed.
    /// </summary>
    public bool IsHeaderFixed
    {
        get => (bool)GetValue(IsHeaderFixedProperty);
        set => SetValue(IsHeaderFixedProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether this is show password allowed.
    /// </summary>
    public bool IsShowPasswordAllowed
    {
        get => (bool)GetValue(IsShowPasswordAllowedProperty);
        set => SetValue(IsShowPasswordAllowedProperty, value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomEntry"/> class.
    /// </summary>
    public CustomEntry() 
    {
        // InitializeComponent must run first, because the property-changed handler and
        // RegisterEvents use the named elements from the XAML.
        InitializeComponent();

        // This assignment raises OnPropertyChanged and runs SetEntryType, so the default Text
        // layout, with the error label shown, is applied even when the page never sets EntryType.
        EntryType = CustomEntryType.Text;

        RegisterEvents();
    }

    /// <summary>
    /// Invoked whenever a binding property on an object has changed.
    /// </summary>
    /// <param name="propertyName">Name of the property.</param>
    protected override void OnPropertyChanged(string? propertyName = null)
    {
        base.OnPropertyChanged(propertyName);

        switch (propertyName)
        {
            case nameof(EntryType):
                SetEntryType();
                break;

            case nameof(FillColor):
                // The header label gets the same fill as the frame. It sits over the frame's top
                // border (top margin -8), so the matching background hides the border line behind
                // the header text.
                borderFrame.BackgroundColor = headerLabel.BackgroundColor = FillColor;
                break;

            case nameof(HeaderText):
                // The header text also serves as the placeholder. The floating header stays hidden
                // until there is text, unless IsHeaderFixed is set. Changing HeaderText after
                // IsHeaderFixed is true brings the placeholder back.
                headerLabel.Text = entry.Placeholder = HeaderText;
                break;

            case nameof(EntryText):
                // A null value is stored in the inner entry as an empty string, so the checks
                // below never see null.
                entry.Text = EntryText ?? string.Empty;
                // This refreshes the floating header, or the clear icon in Search mode. Without
                // it, setting EntryText from code would leave them stale.
                RespondToTextChange();
                break;

            case nameof(ErrorText):
                errorLabel.Text = ErrorText;
                break;

            case nameof(PickerSource):
                picker.ItemsSource = PickerSource;
                break;

            case nameof(KeyboardType):
                entry.Keyboard = KeyboardType;
                break;

            case nameof(KeyboardReturnType):
                entry.ReturnType = KeyboardReturnType;
                break;

            case nameof(AutofillEntryType):
                entry.AutofillType = AutofillEntryType;
                break;

            case nameof(IsEntryDisabled):
                entry.IsReadOnly = IsEntryDisabled;

                // Read-only colours follow the theme: the first value is for light and the second
                // for dark.
                if (IsEntryDisabled is true)
                {
                    entry.SetAppThemeColor(Entry.TextColorProperty, Color.FromArgb("#72767D"), Color.FromArgb("#898C8F"));
                    borderFrame.SetAppThemeColor(Microsoft.Maui.Controls.Frame.BorderColorProperty, Color.FromArgb("#D4D8E1"), Color.FromArgb("#616365"));
                }
                else
                {
                    // Only the text colour is theme-aware here. The border colour is set directly,
                    // which replaces any theme binding set while the entry was disabled.
                    entry.SetAppThemeColor(Entry.TextColorProperty, Color.FromArgb("#202020"), Color.FromArgb("#FFFFFF"));
                    borderFrame.BorderColor = Color.FromArgb("#D4D8E1");
                }

                break;

            case nameof(IsHeaderFixed):
                headerLabel.IsVisible = IsHeaderFixed;

                // A fixed header is always visible, so the placeholder is cleared to avoid showing
                // the same text twice.
                if (IsHeaderFixed is true)
                {
                    entry.Placeholder = string.Empty;
                }

                break;

            case nameof(IsShowPasswordAllowed):
                // The toggle icon only applies to passwords. SetEntryType reads
                // IsShowPasswordAllowed too, so the result is the same in whichever order the two
                // properties are set.
                if (EntryType is CustomEntryType.Password)
                {
                    rightIcon.IsVisible = IsShowPasswordAllowed;
                }

                break;
        }
    }

    /// <summary>
    /// Sets the type of the entry.
    /// </summary>
    void SetEntryType()
    {
        switch (EntryType)
        {
            case CustomEntryType.Date:
                rightIcon.Source = "calendar_icon.png";
                // The transparent button covers the entry, so taps open the calendar or picker
                // instead of the keyboard.
                entryButton.IsVisible = rightIcon.IsVisible = true;
                errorLabel.IsVisible = false;

                rightIcon.SetValue(AutomationProperties.HelpTextProperty, "Double tap to open calendar");
                break;

            case CustomEntryType.CompletePicker:
                rightIcon.Source = "droparrow_icon.png";
                entryButton.IsVisible = rightIcon.IsVisible = true;
                // The drop arrow is shorter than the 24-unit icon size from the XAML, and the
                // margin moves it down and away from the text.
                rightIcon.HeightRequest = 10;
                rightIcon.Margin = new Thickness(5, 5, 0, 0);
                errorLabel.IsVisible = true;
                rightIcon.SetValue(AutomationProperties.HelpTextProperty, "Double tap to open picker");
                break;

            case CustomEntryType.Password:
                entry.IsPassword = true;
                rightIcon.Source = "eye_open.png";
                rightIcon.IsVisible = IsShowPasswordAllowed;
                errorLabel.IsVisible = true;
                // IsPassword was set to true on the line above, so this always announces "show
                // password".
                rightIcon.SetValue(AutomationProperties.HelpTextProperty, $"Double tap to {(entry.IsPassword ? "show password" : "hide password")}");
                break;

            case CustomEntryType.Search:
                entry.FontSize = 14;
                entry.HeightRequest = 24;
                leftIcon.IsVisible = true;
                // The clear icon is not made visible here. RespondToTextChange shows it only while
                // the search text is not blank.
                rightIcon.SetAppTheme(Image.SourceProperty, "close_icon_large_light.png", "close_icon_large_dark.png");
                rightIcon.SetValue(AutomationProperties.HelpTextProperty, "Double tap to clear search text");
                errorLabel.IsVisible = false;
                break;

            case CustomEntryType.Text:
                errorLabel.IsVisible = true;
                break;
        }
    }

    /// <summary>
    /// Resets the entry to default content.
    /// </summary>
    public void ResetEntryToDefaults()
    {
        // Assigning through the bindable properties pushes the empty values to the inner entry,
        // the error label and any two-way bindings.
        EntryText = ErrorText = string.Empty;

        if (EntryType is CustomEntryType.Password)
        {
            // This puts the password back into its hidden state with the matching icon, whatever
            // the toggle showed before.
            rightIcon.Source = "eye_open.png";
            entry.IsPassword = true;
        }
    }

    /// <summary>
    /// Registers the events.
    /// </summary>
    void RegisterEvents()
    {
        entry.EntryFocused += OnCustomEntryFocused;
        entry.EntryUnfocused += OnCustomEntryUnfocused;
        entry.EntryTextChanged += OnCustomEntryTextChanged;
        entry.EntryCompleted += OnCustomEntryCompleted;

        // On iOS the selection is taken when the picker closes. On other platforms it is taken as
        // soon as the selected index changes.
        if (DeviceInfo.Platform == DevicePlatform.iOS)
        {
            picker.Unfocused += (sender, e) => OnPickerItemSelected();
        }
        else
        {
            picker.SelectedIndexChanged += (sender, e) => OnPickerItemSelected();
        }
    }

    /// <summary>
    /// Event that is invoked when custom entry focused.
    /// </summary>
    public event EventHandler<FocusEventArgs>? CustomEntryFocused;

    /// <summary>
    /// Called when [custom entry focused].
    /// </summary>
    void OnCustomEntryFocused(object? sender, FocusEventArgs e)
    {
        CustomEntryFocused?.Invoke(this, e);
    }

    /// <summary>
    /// Event that is invoked when custom entry unfocused.
    /// </summary>
    public event EventHandler<FocusEventArgs>? CustomEntryUnfocused;

    /// <summary>
    /// Called when [custom entry unfocused].
    /// </summary>
    void OnCustomEntryUnfocused(object? sender, FocusEventArgs e)
    {
        CustomEntryUnfocused?.Invoke(this, e);
    }

    /// <summary>
    /// Event that is invoked when custom entry's text is changed.
    /// </summary>
    public event EventHandler<TextChangedEventArgs>? CustomEntryTextChanged;

    /// <summary>
    /// Called when [custom entry text changed].
    /// </summary>
    void OnCustomEntryTextChanged(object? sender, TextChangedEventArgs e)
    {
        // MAUI implementation of entry switches focus between fields when new text is pasted. Using below check to restrict the event invocation.
        if ((e.OldTextValue ?? string.Empty) == (e.NewTextValue ?? string.Empty))
        {
            return;
        }

        // Writing EntryText keeps the bindable property and its two-way binding in step with what
        // the user typed. Any edit also clears the error message.
        EntryText = e.NewTextValue ?? string.Empty;
        ErrorText = string.Empty;

        // The new value is sent already normalized, so subscribers never receive null as the new
        // text.
        CustomEntryTextChanged?.Invoke(this, new(e.OldTextValue, EntryText));
    }

    /// <summary>
    /// Event that is invoked when keypad return key is tapped.
    /// </summary>
    public event EventHandler? KeypadReturnKeyTapped;

    /// <summary>
    /// Called when [custom entry completed].
    /// </summary>
    void OnCustomEntryCompleted(object? sender, EventArgs e)
    {
        // The sender passed on is the inner entry, not this control.
        KeypadReturnKeyTapped?.Invoke(sender, e);
    }

    /// <summary>
    /// Event that is invoked when entry tapped.
    /// </summary>
    public event EventHandler? EntryTapped;

    /// <summary>
    /// Called when [entry tapped].
    /// </summary>
    void OnEntryTapped(object? sender, EventArgs e)
    {
        if (EntryType is CustomEntryType.CompletePicker)
        {
            // On Android the picker must be visible before it can take focus. OnPickerItemSelected
            // hides it again.
            if (DeviceInfo.Platform == DevicePlatform.Android)
            {
                picker.IsVisible = true;
            }

            picker.Focus();
        }

        // This is raised for every entry type. For the picker type it is raised after the picker
        // has been asked to open. The sender is the overlay button.
        EntryTapped?.Invoke(sender, e);
    }

    /// <summary>
    /// Called when [right icon tapped].
    /// </summary>
    void OnRightIconTapped(object? sender, EventArgs e)
    {
        if (EntryType is CustomEntryType.Password)
        {
            // This flips between hidden and shown text, and the icon and help text follow the new
            // state.
            entry.IsPassword = !entry.IsPassword;
            rightIcon.Source = entry.IsPassword ? "eye_open.png" : "eye_hide.png";
            rightIcon.SetValue(AutomationProperties.HelpTextProperty,
                                entry.IsPassword ? "Show password" : "Hide password button, double tap to activate.");
        }
        else if (EntryType is CustomEntryType.Search)
        {
            // Setting EntryText clears the inner entry and hides the clear icon through
            // RespondToTextChange.
            EntryText = string.Empty;
        }
    }

    /// <summary>
    /// Called when [picker item selected].
    /// </summary>
    void OnPickerItemSelected()
    {
        // When nothing is selected the current text is kept, and the picker is still hidden.
        if (picker.SelectedItem as string is string selectedItem)
        {
            EntryText = selectedItem;
        }

        picker.IsVisible = false;
    }

    /// <summary>
    /// Responds to text change.
    /// </summary>
    void RespondToTextChange()
    {
        if (EntryType is CustomEntryType.Search)
        {
            // Whitespace-only text counts as empty, so the clear icon stays hidden for it.
            rightIcon.IsVisible = !string.IsNullOrWhiteSpace(EntryText);
        }
        else
        {
            // The floating header appears once there is non-blank text, taking the place of the
            // placeholder. When IsHeaderFixed is set it always stays visible.
            headerLabel.IsVisible = IsHeaderFixed || !string.IsNullOrWhiteSpace(EntryText);
        }
    }
}
