using NordaVo.Controls;

namespace NordaVo.Views;

/// <summary>
/// The MFA popup: the contact a passcode goes to, and the passcode that confirms the sign-in or the forgotten password.
/// </summary>
public partial class MFAPopup : PopupBaseView
{
    public MFAPopup()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets the passcode entry.
    /// </summary>
    public PasscodeEntry PasscodeEntry => passcodeEntry;
}
