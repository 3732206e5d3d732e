/*
 * Android entry handler that draws a BorderlessEntry as an AppCompatEditText with zero padding and
 * no background, so only the text and placeholder show. Connecting subscribes to the native text,
 * focus and editor-action events and relays each one to the BorderlessEntry through its Notify
 * methods. Disconnecting removes the same three subscriptions and disposes the native view. The
 * property mapper builds on ViewHandler.ViewMapper and binds the entry properties to the stock
 * EntryHandler mapping methods, plus its own font family and font size mappings.
 */
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Handlers;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Microsoft.Maui.Controls;
using NordaVo.Controls;
using FocusEventArgs = Microsoft.Maui.Controls.FocusEventArgs;
using NordaVo.Utilities;

namespace NordaVo.Handlers;

public class BorderlessEntryHandler : EntryHandler
{
    #region Public Constructors
    /// <summary>
    /// Passing PropertyMapper replaces the default entry mapper, so only the properties listed
    /// there, plus those from ViewHandler.ViewMapper, reach the native view.
    /// </summary>
    public BorderlessEntryHandler() : base(PropertyMapper)
    {
    }
    #endregion Public Constructors

    #region Public Methods
    protected override AppCompatEditText CreatePlatformView()
    {
        AppCompatEditText editText = new(Context);

        editText.SetPadding(0, 0, 0, 0);
        editText.SetBackgroundColor(Colors.Transparent.ToPlatform());
        editText.Background = null;
        return editText;
    }

    protected override void ConnectHandler(AppCompatEditText platformView)
    {
        // Perform any control setup here

        platformView.TextChanged += OnTextChanged;
        platformView.FocusChange += OnFocusChanged;
        platformView.EditorAction += OnEditCompleted;
    }

    protected override void DisconnectHandler(AppCompatEditText platformView)
    {
        // Perform any control teardown here

        platformView.TextChanged -= OnTextChanged;
        platformView.FocusChange -= OnFocusChanged;
        platformView.EditorAction -= OnEditCompleted;
        // The native EditText is disposed here, so the handler cannot be reconnected to this same
        // platform view afterwards.
        platformView.Dispose();
    }

    private void OnTextChanged(object? sender, Android.Text.TextChangedEventArgs e)
    {
        if (VirtualView is BorderlessEntry entry)
        {
            if (sender is AppCompatEditText platformEntry)
            {
                // entry.Text is the value the control last held and platformEntry.Text is the new
                // native text; the event is skipped only when both are null or whitespace, e.g.
                // old "" and new " ".
                if (!string.IsNullOrWhiteSpace(entry.Text) || !string.IsNullOrWhiteSpace(platformEntry.Text))
                    entry.NotifyEntryTextChanged(new Microsoft.Maui.Controls.TextChangedEventArgs(entry.Text, platformEntry.Text!));
            }
        }
    }

    private void OnFocusChanged(object? sender, Android.Views.View.FocusChangeEventArgs e)
    {
        if (VirtualView is NordaVo.Controls.BorderlessEntry entry)
        {
            if (e.HasFocus)
            {
                entry.NotifyEntryFocused(new FocusEventArgs(entry, true));
            }
            else
            {
                entry.NotifyEntryUnfocused(new FocusEventArgs(entry, false));
            }
        }
    }

    private void OnEditCompleted(object? sender, Android.Widget.TextView.EditorActionEventArgs e)
    {
        if (VirtualView is BorderlessEntry entry)
        {
            // With ReturnType.Next the entry keeps focus and the keyboard; every other return type
            // drops focus before Completed is raised, and Completed is raised in both cases.
            if (entry.ReturnType != ReturnType.Next)
            {
                entry.Unfocus();
            }
            entry.NotifyEntryCompleted();
        }
    }

    public static void MapFontFamily(BorderlessEntryHandler handler, NordaVo.Controls.BorderlessEntry entry)
    {
        // The result of GetFontName(true) is used as a path inside the app's Android assets, and
        // CurrentActivity must exist when this mapping runs.
        string fontName = entry.FontFamily.GetFontName(true);
        handler.PlatformView.Typeface = Android.Graphics.Typeface.CreateFromAsset(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity!.Assets, fontName);
    }

    public static void MapFontSize(BorderlessEntryHandler handler, BorderlessEntry entry)
    {
        handler.PlatformView.TextSize = (float)entry.FontSize;
    }

    public static void MapAutofillType(BorderlessEntryHandler handler, BorderlessEntry entry)
    {
    }

    #endregion Public Methods

    #region Public Properties
    /// <summary>
    /// The field is static, so one mapper is shared by every BorderlessEntryHandler, and a change
    /// to it at runtime affects all entries.
    /// </summary>
    public static IPropertyMapper<BorderlessEntry, BorderlessEntryHandler> PropertyMapper = new PropertyMapper<BorderlessEntry, BorderlessEntryHandler>(ViewHandler.ViewMapper)
    {
        [nameof(BorderlessEntry.Text)] = MapText,
        [nameof(BorderlessEntry.TextColor)] = MapTextColor,
        [nameof(BorderlessEntry.Placeholder)] = MapPlaceholder,
        [nameof(BorderlessEntry.PlaceholderColor)] = MapPlaceholderColor,
        [nameof(BorderlessEntry.MaxLength)] = MapMaxLength,
        [nameof(BorderlessEntry.IsPassword)] = MapIsPassword,
        [nameof(BorderlessEntry.IsReadOnly)] = MapIsReadOnly,
        [nameof(BorderlessEntry.Keyboard)] = MapKeyboard,
        [nameof(BorderlessEntry.ReturnType)] = MapReturnType,
        [nameof(BorderlessEntry.FontFamily)] = MapFontFamily,
        [nameof(BorderlessEntry.FontSize)] = MapFontSize,
        [nameof(BorderlessEntry.AutofillType)] = MapAutofillType
    };

    #endregion Public Properties
}
