using NordaVo.Controls;

namespace NordaVo.Views;

/// <summary>
/// The new password and its confirmation, with the password rules, each coloured as it is met.
/// </summary>
public partial class NewPasswordLayout : ContentView
{
    public NewPasswordLayout()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Gets the confirmation entry.
    /// </summary>
    public CustomEntry ConfirmPasswordEntry => confirmPasswordEntry;
}
