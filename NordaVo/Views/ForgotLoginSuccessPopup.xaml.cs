/*
 * Code-behind for a PopupBaseView subclass that only loads its XAML layout.
 */
using Microsoft.Maui.Controls;
using NordaVo.Controls;

namespace NordaVo.Views
{
    public partial class ForgotLoginSuccessPopup : PopupBaseView
    {
        public ForgotLoginSuccessPopup()
        {
            // Builds the XAML-declared controls before they can be used.
            InitializeComponent();
        }
    }
}
