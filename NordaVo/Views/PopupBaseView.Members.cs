namespace NordaVo.Views;

/// <summary>
/// The members that PopupBaseView wires its commands to: a tap event and a command for each button, the
/// value the commands are given, and the close button.
/// </summary>
public abstract partial class PopupBaseView
{
    #region Properties

    /// <summary>
    /// Gets or sets the value the popup's commands are given.
    /// </summary>
    public object DataContext { get; set; }

    /// <summary>
    /// Gets or sets whether the contact details go into the email.
    /// </summary>
    public bool IsIncludeContactDetailsCkbxChecked { get; set; }

    public Command CloseButtonTappedCommand { get; set; }
    public Command SendResponseCommandButtonTapped { get; set; }
    public Command ValidateCommissionCommandButtonTapped { get; set; }
    public Command SendMailResponseCommandButtonTapped { get; set; }
    public Command MailResponseCommandButtonTapped { get; set; }
    public Command FileUploadResponseCommandButtonTapped { get; set; }
    public Command AdditionalInfoResponseCommandButtonTapped { get; set; }
    public Command AdditionalInfoSubmitCommandButtonTapped { get; set; }
    public Command AddDocumentResponseCommandButtonTapped { get; set; }
    public Command SalesSearchResponseCommandButtonTapped { get; set; }
    public Command AppUpgradeCommandButtonTapped { get; set; }
    public Command SkipAppUpgradeCommandButtonTapped { get; set; }
    public Command BrochureCommandButtonTapped { get; set; }
    public Command BrochureSubmitCommandButtonTapped { get; set; }

    #endregion

    #region Events

    public event EventHandler CloseButtonTapped;
    public event EventHandler SendResponseButtonTapped;
    public event EventHandler ValidateCommissionButtonTapped;
    public event EventHandler SendMailResponseButtonTapped;
    public event EventHandler MailResponseButtonTapped;
    public event EventHandler FileUploadResponseButtonTapped;
    public event EventHandler AdditionalInfoResponseButtonTapped;
    public event EventHandler AdditionalInfoSubmitButtonTapped;
    public event EventHandler AddDocumentResponseButtonTapped;
    public event EventHandler SalesSearchResponseButtonTapped;
    public event EventHandler AppUpgradeButtonTapped;
    public event EventHandler SkipAppUpgradeButtonTapped;
    public event EventHandler BrochureButtonTapped;
    public event EventHandler BrochureSubmitButtonTapped;

    #endregion

    #region Private methods

    /// <summary>
    /// The close button runs CloseTappedCommand when one is set, else hides the popup.
    /// </summary>
    private void OnCloseTapped(object sender, TappedEventArgs e)
    {
        if (CloseTappedCommand != null)
        {
            CloseButtonTapped?.Invoke(this, EventArgs.Empty);
            return;
        }

        IsVisible = false;
    }

    #endregion
}
