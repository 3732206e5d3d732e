/*
 * Code-behind for a card view that exposes five bindable properties for XAML to bind: an integer,
 * a text, a header, a start date and an optional end date. Each CLR property only wraps GetValue
 * and SetValue on its static BindableProperty, so values set by a binding and values set in code
 * go through the same store. All five registrations name the same static change callback.
 */
namespace NordaVo.Views;

public partial class IncentiveCreditInfoCard
{
    /// <summary>
    /// No default value is given, so an unset card reads 0 here, DateTime.MinValue for the start
    /// date, and null for both strings and the end date.
    /// </summary>
    public static readonly BindableProperty IncentiveInfoProperty =  BindableProperty.Create(
        propertyName: nameof(IncentiveInfo),
        returnType: typeof(int),
        declaringType: typeof(IncentiveCreditInfoCard),
        propertyChanged: LabelTextChanged);

    public static readonly BindableProperty LabelTextProperty =  BindableProperty.Create(
        propertyName: nameof(LabelText),
        returnType: typeof(string),
        declaringType: typeof(IncentiveCreditInfoCard),
        propertyChanged: LabelTextChanged);

    public static readonly BindableProperty LabelTextHeaderProperty =  BindableProperty.Create(
        propertyName: nameof(LabelTextHeader),
        returnType: typeof(string),
        declaringType: typeof(IncentiveCreditInfoCard),
        propertyChanged: LabelTextChanged);

    public static readonly BindableProperty LabelStartDateProperty =  BindableProperty.Create(
        propertyName: nameof(LabelStartDate),
        returnType: typeof(DateTime),
        declaringType: typeof(IncentiveCreditInfoCard),
        propertyChanged: LabelTextChanged);

    /// <summary>
    /// Typed DateTime?, so unlike the start date this value can be null.
    /// </summary>
    public static readonly BindableProperty LabelEndDateProperty =  BindableProperty.Create(
        propertyName: nameof(LabelEndDate),
        returnType: typeof(DateTime?),
        declaringType: typeof(IncentiveCreditInfoCard),
        propertyChanged: LabelTextChanged);
    
    
    
    public int IncentiveInfo
    {
        get => (int)GetValue(IncentiveInfoProperty);
        set => SetValue(IncentiveInfoProperty, value);
    }
    
    public string LabelText
    {
        get => (string)GetValue(LabelTextProperty);
        set => SetValue(LabelTextProperty, value);
    }

    public string LabelTextHeader
    {
        get => (string)GetValue(LabelTextHeaderProperty);
        set => SetValue(LabelTextHeaderProperty, value);
    }

    public DateTime LabelStartDate
    {
        get => (DateTime)GetValue(LabelStartDateProperty);
        set => SetValue(LabelStartDateProperty, value);
    }

    public DateTime? LabelEndDate
    {
        get => (DateTime?)GetValue(LabelEndDateProperty);
        set => SetValue(LabelEndDateProperty, value);
    }
    public IncentiveCreditInfoCard()
    {
        InitializeComponent();
    }
    
    private static void LabelTextChanged(BindableObject bindable , object oldValue , object newValue)
    {
    
    }
    
    
}
