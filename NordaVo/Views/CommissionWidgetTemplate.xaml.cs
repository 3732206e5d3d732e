/*
 * Shows one commission total as a colour circle and four labels. Any change to any of its six
 * bindable properties rewrites all five child views through Refresh.
 */
namespace NordaVo.Views;

/// <summary>
/// One commission total of the home page with its colour and due date.
/// </summary>
public partial class CommissionWidgetTemplate : ContentView
{
    public CommissionWidgetTemplate()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Each property comes from the shared Create helper, so all six get the same change callback.
    /// None is given a default value, so each starts as null until it is set or bound.
    /// </summary>
    public static readonly BindableProperty CommissionColorProperty = Create(nameof(CommissionColor), typeof(Color));
    public static readonly BindableProperty CommissionTitleProperty = Create(nameof(CommissionTitle), typeof(string));
    public static readonly BindableProperty CommissionValueProperty = Create(nameof(CommissionValue), typeof(string));
    public static readonly BindableProperty DueDateDayProperty = Create(nameof(DueDateDay), typeof(string));
    public static readonly BindableProperty DueDateMonthYearProperty = Create(nameof(DueDateMonthYear), typeof(string));
    public static readonly BindableProperty DueDateTitleProperty = Create(nameof(DueDateTitle), typeof(string));

    public Color CommissionColor { get => (Color)GetValue(CommissionColorProperty); set => SetValue(CommissionColorProperty, value); }
    public string CommissionTitle { get => (string)GetValue(CommissionTitleProperty); set => SetValue(CommissionTitleProperty, value); }
    public string CommissionValue { get => (string)GetValue(CommissionValueProperty); set => SetValue(CommissionValueProperty, value); }
    public string DueDateDay { get => (string)GetValue(DueDateDayProperty); set => SetValue(DueDateDayProperty, value); }
    public string DueDateMonthYear { get => (string)GetValue(DueDateMonthYearProperty); set => SetValue(DueDateMonthYearProperty, value); }
    public string DueDateTitle { get => (string)GetValue(DueDateTitleProperty); set => SetValue(DueDateTitleProperty, value); }

    /// <summary>
    /// The callback casts the bindable object to this class, so these properties belong only to
    /// CommissionWidgetTemplate.
    /// </summary>
    static BindableProperty Create(string name, Type type) => BindableProperty.Create(name, type, typeof(CommissionWidgetTemplate),
        propertyChanged: (bindable, oldValue, newValue) => ((CommissionWidgetTemplate)bindable).Refresh());

    /// <summary>
    /// Every child view is rewritten on each change, not just the one that changed. This way each
    /// label always reflects the latest value of every property, whatever order they are set in.
    /// </summary>
    void Refresh()
    {
        colorCircle.FillColor = CommissionColor;
        titleLabel.Text = CommissionTitle;
        valueLabel.Text = CommissionValue;
        dueDateTitleLabel.Text = DueDateTitle;
        // Trim drops the space left when one part is null or empty. For example, a day of "15"
        // with a null month-year gives "15 " and then "15"; with both parts null the label gets
        // "".
        dueDateLabel.Text = $"{DueDateDay} {DueDateMonthYear}".Trim();
    }
}
