/*
 * Hosts popup content and wires the popup's buttons to commands through bindable properties. Each
 * change callback finds its PopupBaseView by casting the bindable object, then copies text into a
 * label, puts the new view in popupContentHolder, or sets IsIncludeContactDetailsCkbxChecked. Each
 * command property, the first time it gets a non-null value, attaches a handler to its button
 * event and creates a matching parameterless Command property, so both code-behind taps and XAML
 * bindings reach the same command. The handlers read the bindable property when tapped, so a later
 * reassignment takes effect without rewiring. Commands get either the "tapped@" plus DataContext
 * text or DataContext itself.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;
using NordaVo.Business;
using System.Threading.Channels;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using System.ComponentModel;

namespace NordaVo.Views;

public abstract partial class PopupBaseView : Grid
{
    Microsoft.Extensions.Logging.ILogger<PopupBaseView> _logger;

    /// <summary>
    /// Base for popups. PopupContent is hosted in popupContentHolder. Each command property, once
    /// set, is wired to a matching button event and Command property on this view.
    /// </summary>
    public PopupBaseView()
    {
        // Creates the named children that the change callbacks write to, such as
        // popupContentHolder, popupTitleLabel and popupTitleDescriptionLabel. A derived popup can
        // set these properties only after this base constructor returns, so the children already
        // exist when a callback runs.
        InitializeComponent();
    }

    #region Bindable Props

    /// <summary>
    /// Changing this property triggers PopupContentChange, which hosts the new view.
    /// </summary>
    public static readonly BindableProperty PopupContentProperty = BindableProperty.Create(
        propertyName: nameof(PopupContent),
        returnType: typeof(View),
        declaringType: typeof(PopupBaseView), propertyChanged: PopupContentChange);

    /// <summary>
    /// Setting the same view again does not re-host it, because BindableObject raises
    /// propertyChanged only when the value actually changes.
    /// </summary>
    public View PopupContent
    {
        get => (View)GetValue(PopupContentProperty);
        set => SetValue(PopupContentProperty, value);
    }

    /// <summary>
    /// The text goes into popupTitleLabel, so despite its name this property sets the label the
    /// popup uses as its title.
    /// </summary>
    public static readonly BindableProperty SubTitleTextProperty = BindableProperty.Create(
        propertyName: nameof(SubTitleText),
        returnType: typeof(string),
        declaringType: typeof(PopupBaseView),
        propertyChanged: SubTitleTextChange);

    public string SubTitleText
    {
        get => (string)GetValue(SubTitleTextProperty);
        set => SetValue(SubTitleTextProperty, value);
    }

    /// <summary>
    /// The text goes into popupTitleDescriptionLabel, under the title.
    /// </summary>
    public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(
        propertyName: nameof(Description),
        returnType: typeof(string),
        declaringType: typeof(PopupBaseView),
        propertyChanged: DescriptionChange);

    public string Description
    {
        get => (string)GetValue(DescriptionProperty);
        set => SetValue(DescriptionProperty, value);
    }

    /// <summary>
    /// This property is typed as a plain Command, unlike the other command properties, which are
    /// AsyncRelayCommand. It receives DataContext as an object rather than the "tapped@" string.
    /// </summary>
    public static readonly BindableProperty CloseTappedCommandProperty = BindableProperty.Create(
        propertyName: nameof(CloseTappedCommand),
        returnType: typeof(Command),
        declaringType: typeof(PopupBaseView),
        propertyChanged: CloseTappedCommandChange);

    /// <summary>
    /// If present, this command will execute when the X close button is tapped, and IsVisible will NOT be set to false automatically by this control.
    /// </summary>
    public Command CloseTappedCommand
    {
        get => (Command)GetValue(CloseTappedCommandProperty);
        set => SetValue(CloseTappedCommandProperty, value);
    }

    /// <summary>
    /// The default is null, so nothing is wired until a command is assigned.
    /// </summary>
    public static readonly BindableProperty SendResponseCommandProperty = BindableProperty.Create(
        propertyName: nameof(SendResponseCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: SendResponseCommandCommandChange);
    public AsyncRelayCommand SendResponseCommand
    {
        get => (AsyncRelayCommand)GetValue(SendResponseCommandProperty);
        set => SetValue(SendResponseCommandProperty, value);
    }

    /// <summary>
    /// Belongs to the "tapped@" string group, like SendResponseCommand, so it has the same null
    /// DataContext rule.
    /// </summary>
    public static readonly BindableProperty SendMailResponseCommandProperty = BindableProperty.Create(
        propertyName: nameof(SendMailResponseCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: SendMailResponseCommandCommandChange);
    public AsyncRelayCommand SendMailResponseCommand
    {
        get => (AsyncRelayCommand)GetValue(SendMailResponseCommandProperty);
        set => SetValue(SendMailResponseCommandProperty, value);
    }

    /// <summary>
    /// The only member of the "tapped@" group whose handlers put up with a null DataContext. The
    /// reason is given where the handlers are wired.
    /// </summary>
    public static readonly BindableProperty ValidateCommissionCommandProperty = BindableProperty.Create(
        propertyName: nameof(ValidateCommissionCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: ValidateCommissionCommandCommandChange);
    public AsyncRelayCommand ValidateCommissionCommand
    {
        get => (AsyncRelayCommand)GetValue(ValidateCommissionCommandProperty);
        set => SetValue(ValidateCommissionCommandProperty, value);
    }

    /// <summary>
    /// First of the object group: MailResponse, FileUploadResponse, AdditionalInfoResponse,
    /// AdditionalInfoSubmit and AddDocumentResponse all receive DataContext unchanged. A null
    /// DataContext reaches them as a null parameter.
    /// </summary>
    public static readonly BindableProperty MailResponseCommandProperty = BindableProperty.Create(
        propertyName: nameof(MailResponseCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: MailResponseCommandCommandChange);
    public AsyncRelayCommand MailResponseCommand
    {
        get => (AsyncRelayCommand)GetValue(MailResponseCommandProperty);
        set => SetValue(MailResponseCommandProperty, value);
    }

    public static readonly BindableProperty FileUploadResponseCommandProperty = BindableProperty.Create(
        propertyName: nameof(FileUploadResponseCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: FileUploadResponseCommandCommandChange);
    public AsyncRelayCommand FileUploadResponseCommand
    {
        get => (AsyncRelayCommand)GetValue(FileUploadResponseCommandProperty);
        set => SetValue(FileUploadResponseCommandProperty, value);
    }

    public static readonly BindableProperty AdditionalInfoResponseCommandProperty = BindableProperty.Create(
        propertyName: nameof(AdditionalInfoResponseCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: AdditionalInfoResponseCommandCommandChange);
    public AsyncRelayCommand AdditionalInfoResponseCommand
    {
        get => (AsyncRelayCommand)GetValue(AdditionalInfoResponseCommandProperty);
        set => SetValue(AdditionalInfoResponseCommandProperty, value);
    }

    /// <summary>
    /// One of two command properties typed AsyncRelayCommand&lt;string&gt;. The other is
    /// BrochureSubmitCommand, and both are handed DataContext rather than a built string.
    /// </summary>
    public static readonly BindableProperty AdditionalInfoSubmitCommandProperty = BindableProperty.Create(
        propertyName: nameof(AdditionalInfoSubmitCommand),
        returnType: typeof(AsyncRelayCommand<string>),
        declaringType: typeof(PopupBaseView),
        propertyChanged: AdditionalInfoSubmitCommandCommandChange);
    public AsyncRelayCommand<string> AdditionalInfoSubmitCommand
    {
        get => (AsyncRelayCommand<string>)GetValue(AdditionalInfoSubmitCommandProperty);
        set => SetValue(AdditionalInfoSubmitCommandProperty, value);
    }

    public static readonly BindableProperty AddDocumentResponseCommandProperty = BindableProperty.Create(
        propertyName: nameof(AddDocumentResponseCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: AddDocumentResponseCommandCommandChange);
    public AsyncRelayCommand AddDocumentResponseCommand
    {
        get => (AsyncRelayCommand)GetValue(AddDocumentResponseCommandProperty);
        set => SetValue(AddDocumentResponseCommandProperty, value);
    }

    public static readonly BindableProperty SalesSearchResponseCommandProperty = BindableProperty.Create(
        propertyName: nameof(SalesSearchResponseCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: SalesSearchResponseCommandCommandChange);
    public AsyncRelayCommand SalesSearchResponseCommand
    {
        get => (AsyncRelayCommand)GetValue(SalesSearchResponseCommandProperty);
        set => SetValue(SalesSearchResponseCommandProperty, value);
    }

    /// <summary>
    /// Pairs with SkipAppUpgradeCommand. Both receive the "tapped@" string.
    /// </summary>
    public static readonly BindableProperty AppUpgradeCommandProperty = BindableProperty.Create(
        propertyName: nameof(AppUpgradeCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: AppUpgradeCommandCommandChange);
    public AsyncRelayCommand AppUpgradeCommand
    {
        get => (AsyncRelayCommand)GetValue(AppUpgradeCommandProperty);
        set => SetValue(AppUpgradeCommandProperty, value);
    }

    public static readonly BindableProperty SkipAppUpgradeCommandProperty = BindableProperty.Create(
        propertyName: nameof(SkipAppUpgradeCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: SkipAppUpgradeCommandCommandChange);
    public AsyncRelayCommand SkipAppUpgradeCommand
    {
        get => (AsyncRelayCommand)GetValue(SkipAppUpgradeCommandProperty);
        set => SetValue(SkipAppUpgradeCommandProperty, value);
    }

    /// <summary>
    /// BrochureCommand uses the "tapped@" string, while its companion BrochureSubmitCommand
    /// receives DataContext as an object. The two must be handled differently in the view model.
    /// </summary>
    public static readonly BindableProperty BrochureCommandProperty = BindableProperty.Create(
        propertyName: nameof(BrochureCommand),
        returnType: typeof(AsyncRelayCommand),
        declaringType: typeof(PopupBaseView),
        propertyChanged: BrochureCommandChange);
    public AsyncRelayCommand BrochureCommand
    {
        get => (AsyncRelayCommand)GetValue(BrochureCommandProperty);
        set => SetValue(BrochureCommandProperty, value);
    }

    public static readonly BindableProperty BrochureSubmitCommandProperty = BindableProperty.Create(
        propertyName: nameof(BrochureSubmitCommand),
        returnType: typeof(AsyncRelayCommand<string>),
        declaringType: typeof(PopupBaseView),
        propertyChanged: BrochureSubmitCommandChange);
    public AsyncRelayCommand<string> BrochureSubmitCommand
    {
        get => (AsyncRelayCommand<string>)GetValue(BrochureSubmitCommandProperty);
        set => SetValue(BrochureSubmitCommandProperty, value);
    }

    /// <summary>
    /// The default is false. The change callback does not run for the initial default, so
    /// IsIncludeContactDetailsCkbxChecked is left alone until a different value is assigned.
    /// </summary>
    public static readonly BindableProperty IncludeContactDetailsInEmailProperty = BindableProperty.Create(
        propertyName: nameof(IncludeContactDetailsInEmail),
        returnType: typeof(bool),
        declaringType: typeof(PopupBaseView),
        propertyChanged: IncludeContactDetailsInEmailChange);

    /// <summary>
    /// Tells broker whether to include My Needs Sales Collateral contact details in the email receipt.
    /// Note: app does NOT collect or send email address.  It will be baked into the URL context and handled via signature service.
    /// </summary>
    public bool IncludeContactDetailsInEmail
    {
        get => (bool)GetValue(IncludeContactDetailsInEmailProperty);
        set => SetValue(IncludeContactDetailsInEmailProperty, value);
    }

    #endregion

    #region OnPropertyChanged

    /// <summary>
    /// The holder is emptied first so it only holds the newest content. A null value is ignored and
    /// leaves the previous content on screen.
    /// </summary>
    private static void PopupContentChange(BindableObject bindable, object oldValue, object newValue)
    {
        // The callback is static, so the instance is recovered by the pattern match. Any other
        // bindable type, or a null new value, returns without changes.
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null)
        {
            //content changing?
            if (popupBaseViewImp.popupContentHolder.Children.Any())
            {
                // Without this, switching from view A to view B would leave both views stacked in
                // the holder.
                popupBaseViewImp.popupContentHolder.Children.Clear();
            }
            // The cast cannot fail, because the property's returnType is View and SetValue rejects
            // values of other types.
            popupBaseViewImp.popupContentHolder.Children.Add((View)newValue);
        }
    }

    /// <summary>
    /// Null is ignored, so setting SubTitleText to null keeps the old title text.
    /// </summary>
    private static void SubTitleTextChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null)
        {
            // The cast cannot fail, because the property is declared with returnType string.
            popupBaseViewImp.popupTitleLabel.Text = (string)newValue;
        }
    }

    /// <summary>
    /// Same null rule as SubTitleText: a null value keeps the old description.
    /// </summary>
    private static void DescriptionChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null)
        {
            popupBaseViewImp.popupTitleDescriptionLabel.Text = (string)newValue;
        }
    }

    /// <summary>
    /// The handlers read CloseTappedCommand when tapped, not when attached, so a tap runs whichever
    /// command is current at that moment; as in the handlers below, they are attached only once.
    /// </summary>
    private static void CloseTappedCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        // The null test on the event is the only guard against wiring twice. If anything
        // subscribes to CloseButtonTapped before a command is assigned, this callback never
        // attaches its handler or creates CloseButtonTappedCommand.
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.CloseButtonTapped == null)
        {
            // Receives DataContext itself. The event and CloseButtonTappedCommand run the same
            // command with the same argument.
            popupBaseViewImp.CloseButtonTapped += (sender, args) => popupBaseViewImp.CloseTappedCommand.Execute(popupBaseViewImp.DataContext);
            // This Command takes no parameter, so a CommandParameter set on the bound control is
            // ignored. The argument is always DataContext as read at execution time.
            popupBaseViewImp.CloseButtonTappedCommand = new Command(() => popupBaseViewImp.CloseTappedCommand.Execute(popupBaseViewImp.DataContext));
        }
    }

    /// <summary>
    /// Commands in this group receive a string made of "tapped@" followed by the DataContext text.
    /// If DataContext prints as "Case42", the command receives "tapped@Case42".
    /// </summary>
    private static void SendResponseCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.SendResponseButtonTapped == null)
        {
            // Calling ToString() explicitly throws NullReferenceException when DataContext is null
            // at tap time.
            popupBaseViewImp.SendResponseButtonTapped += (sender, args) => popupBaseViewImp.SendResponseCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}");
            // The XAML-facing Command builds the same string as the event handler above. A binding
            // and a code-behind tap therefore pass identical input, for example "tapped@Case42"
            // for both.
            popupBaseViewImp.SendResponseCommandButtonTapped = new Command(() => popupBaseViewImp.SendResponseCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}"));
        }
    }

    private static void ValidateCommissionCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        // The guard uses this command's own event, so wiring ValidateCommissionCommand is
        // independent of whether the other commands have been set.
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.ValidateCommissionButtonTapped == null)
        {
            // Interpolating DataContext without ToString() turns null into an empty string. A null
            // DataContext therefore yields "tapped@" here instead of throwing.
            popupBaseViewImp.ValidateCommissionButtonTapped += (sender, args) => popupBaseViewImp.ValidateCommissionCommand.Execute($"tapped@{popupBaseViewImp.DataContext}");
            popupBaseViewImp.ValidateCommissionCommandButtonTapped = new Command(() => popupBaseViewImp.ValidateCommissionCommand.Execute($"tapped@{popupBaseViewImp.DataContext}"));
        }
    }

    private static void SendMailResponseCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.SendMailResponseButtonTapped == null)
        {
            // Same string rule as SendResponseCommand: the explicit ToString() makes a null
            // DataContext throw at tap time, not at wiring time.
            popupBaseViewImp.SendMailResponseButtonTapped += (sender, args) => popupBaseViewImp.SendMailResponseCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}");
            popupBaseViewImp.SendMailResponseCommandButtonTapped = new Command(() => popupBaseViewImp.SendMailResponseCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}"));
        }
    }

    private static void MailResponseCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.MailResponseButtonTapped == null)
        {
            // Commands in this group receive DataContext as an object, not the "tapped@" string.
            popupBaseViewImp.MailResponseButtonTapped += (sender, args) => popupBaseViewImp.MailResponseCommand.Execute(popupBaseViewImp.DataContext);
            popupBaseViewImp.MailResponseCommandButtonTapped = new Command(() => popupBaseViewImp.MailResponseCommand.Execute(popupBaseViewImp.DataContext));
        }
    }

    private static void FileUploadResponseCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        // Wired only on the first non-null assignment. Replacing FileUploadResponseCommand later
        // needs no rewiring, because the handler reads the property on every tap.
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.FileUploadResponseButtonTapped == null)
        {
            // DataContext is read on each tap, not captured here. If it is changed after wiring,
            // the next tap sends the new object.
            popupBaseViewImp.FileUploadResponseButtonTapped += (sender, args) => popupBaseViewImp.FileUploadResponseCommand.Execute(popupBaseViewImp.DataContext);
            popupBaseViewImp.FileUploadResponseCommandButtonTapped = new Command(() => popupBaseViewImp.FileUploadResponseCommand.Execute(popupBaseViewImp.DataContext));
        }
    }

    private static void AdditionalInfoResponseCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.AdditionalInfoResponseButtonTapped == null)
        {
            // Receives DataContext as an object, with no "tapped@" prefix. A null DataContext is
            // passed through as null and does not throw here.
            popupBaseViewImp.AdditionalInfoResponseButtonTapped += (sender, args) => popupBaseViewImp.AdditionalInfoResponseCommand.Execute(popupBaseViewImp.DataContext);
            popupBaseViewImp.AdditionalInfoResponseCommandButtonTapped = new Command(() => popupBaseViewImp.AdditionalInfoResponseCommand.Execute(popupBaseViewImp.DataContext));
        }
    }

    /// <summary>
    /// The command is typed for a string parameter but is handed DataContext unchanged, so what it
    /// receives depends on what DataContext holds.
    /// </summary>
    private static void AdditionalInfoSubmitCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        // Whether the typed command accepts DataContext is decided inside its Execute, so the type
        // of DataContext at tap time matters.
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.AdditionalInfoSubmitButtonTapped == null)
        {
            popupBaseViewImp.AdditionalInfoSubmitButtonTapped += (sender, args) => popupBaseViewImp.AdditionalInfoSubmitCommand.Execute(popupBaseViewImp.DataContext);
            popupBaseViewImp.AdditionalInfoSubmitCommandButtonTapped = new Command(() => popupBaseViewImp.AdditionalInfoSubmitCommand.Execute(popupBaseViewImp.DataContext));
        }
    }

    private static void AddDocumentResponseCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.AddDocumentResponseButtonTapped == null)
        {
            // Receives DataContext as an object. This handler builds no "tapped@" string, so
            // nothing here throws when DataContext is null.
            popupBaseViewImp.AddDocumentResponseButtonTapped += (sender, args) => popupBaseViewImp.AddDocumentResponseCommand.Execute(popupBaseViewImp.DataContext);
            popupBaseViewImp.AddDocumentResponseCommandButtonTapped = new Command(() => popupBaseViewImp.AddDocumentResponseCommand.Execute(popupBaseViewImp.DataContext));
        }
    }

    private static void SalesSearchResponseCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.SalesSearchResponseButtonTapped == null)
        {
            // Back to the "tapped@" string group. With DataContext printing as "Order7",
            // SalesSearchResponseCommand receives "tapped@Order7".
            popupBaseViewImp.SalesSearchResponseButtonTapped += (sender, args) => popupBaseViewImp.SalesSearchResponseCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}");
            popupBaseViewImp.SalesSearchResponseCommandButtonTapped = new Command(() => popupBaseViewImp.SalesSearchResponseCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}"));
        }
    }

    /// <summary>
    /// Bound by the Update button in AppUpgradePopup.
    /// </summary>
    private static void AppUpgradeCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.AppUpgradeButtonTapped == null)
        {
            // The view model gets "tapped@" followed by DataContext text and must remove that
            // prefix itself if it needs only the DataContext part.
            popupBaseViewImp.AppUpgradeButtonTapped += (sender, args) => popupBaseViewImp.AppUpgradeCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}");
            popupBaseViewImp.AppUpgradeCommandButtonTapped = new Command(() => popupBaseViewImp.AppUpgradeCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}"));
        }
    }

    /// <summary>
    /// Bound by the Not Now button in AppUpgradePopup, which is visible only while
    /// CanSkipAppUpgrade is true.
    /// </summary>
    private static void SkipAppUpgradeCommandCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.SkipAppUpgradeButtonTapped == null)
        {
            // Wired independently of AppUpgradeCommand, so a popup may supply either one without
            // the other.
            popupBaseViewImp.SkipAppUpgradeButtonTapped += (sender, args) => popupBaseViewImp.SkipAppUpgradeCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}");
            popupBaseViewImp.SkipAppUpgradeCommandButtonTapped = new Command(() => popupBaseViewImp.SkipAppUpgradeCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}"));
        }
    }

    private static void BrochureCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.BrochureButtonTapped == null)
        {
            // Same "tapped@" format as AppUpgradeCommand. DataContext must not be null when the
            // button is tapped.
            popupBaseViewImp.BrochureButtonTapped += (sender, args) => popupBaseViewImp.BrochureCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}");
            popupBaseViewImp.BrochureCommandButtonTapped = new Command(() => popupBaseViewImp.BrochureCommand.Execute($"tapped@{popupBaseViewImp.DataContext.ToString()}"));
        }
    }

    private static void BrochureSubmitCommandChange(BindableObject bindable, object oldValue, object newValue)
    {
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && popupBaseViewImp.BrochureSubmitButtonTapped == null)
        {
            // Like AdditionalInfoSubmitCommand, this command is typed for string but is passed
            // DataContext unchanged.
            popupBaseViewImp.BrochureSubmitButtonTapped += (sender, args) => popupBaseViewImp.BrochureSubmitCommand.Execute(popupBaseViewImp.DataContext);
            popupBaseViewImp.BrochureSubmitCommandButtonTapped = new Command(() => popupBaseViewImp.BrochureSubmitCommand.Execute(popupBaseViewImp.DataContext));
        }
    }

    private static void IncludeContactDetailsInEmailChange(BindableObject bindable, object oldValue, object newValue)
    {
        // The check is on type, not value, so false is applied as well as true.
        if (bindable is PopupBaseView popupBaseViewImp && newValue != null && newValue is bool include)
        {
            // Keeps the checkbox state in step with the bound property in this one direction, from
            // the property to IsIncludeContactDetailsCkbxChecked.
            popupBaseViewImp.IsIncludeContactDetailsCkbxChecked = include;
        }
    }


    #endregion
}
