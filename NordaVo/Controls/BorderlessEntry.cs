using NordaVo.Models;

namespace NordaVo.Controls;

/// <summary>
/// An entry without the platform's underline; it raises its focus, text and completion changes through
/// its Notify methods, which the platform handler calls.
/// </summary>
public class BorderlessEntry : Entry
{
    #region BindableProperties

    public static readonly BindableProperty AutofillTypeProperty = BindableProperty.Create(nameof(AutofillType), typeof(AutofillContentType), typeof(BorderlessEntry), AutofillContentType.None);

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets what the platform may fill the entry with.
    /// </summary>
    public AutofillContentType AutofillType { get => (AutofillContentType)GetValue(AutofillTypeProperty); set => SetValue(AutofillTypeProperty, value); }

    #endregion

    #region Events

    public event EventHandler<FocusEventArgs> EntryFocused;

    public event EventHandler<FocusEventArgs> EntryUnfocused;

    public event EventHandler<TextChangedEventArgs> EntryTextChanged;

    public event EventHandler EntryCompleted;

    #endregion

    #region Constructor

    public BorderlessEntry()
    {
        Focused += (sender, e) => NotifyEntryFocused(e);
        Unfocused += (sender, e) => NotifyEntryUnfocused(e);
        TextChanged += (sender, e) => NotifyEntryTextChanged(e);
        Completed += (sender, e) => NotifyEntryCompleted();
    }

    #endregion

    #region Public methods

    public void NotifyEntryFocused(FocusEventArgs e) => EntryFocused?.Invoke(this, e);

    public void NotifyEntryUnfocused(FocusEventArgs e) => EntryUnfocused?.Invoke(this, e);

    public void NotifyEntryTextChanged(TextChangedEventArgs e) => EntryTextChanged?.Invoke(this, e);

    public void NotifyEntryCompleted() => EntryCompleted?.Invoke(this, EventArgs.Empty);

    #endregion
}
