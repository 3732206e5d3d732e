/*
 * Popup view for a policy upload error, built from its XAML markup.
 */
using Microsoft.Maui.Controls;

namespace NordaVo.Views;

public partial class NBPolicyUploadErrorPopup : PopupBaseView
{
    public NBPolicyUploadErrorPopup()
    {
        // Loads the XAML layout; named elements are unset until this runs.
        InitializeComponent();
    }
}
