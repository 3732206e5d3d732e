/*
 * Sets up the reset-password screen by scaling the logo's top margin to screen height and running
 * the continue button's command when return is tapped.
 */
using NordaVo.Controls;
namespace NordaVo.Views;

public partial class ResetPasswordView : BaseView
{
    public ResetPasswordView()
    {
        InitializeComponent();

        // A screen height of 800 gives a top margin of 88.
        double topSpacing = App.ScreenHeight * 0.11;
        //Spacing from the top of the screen
        melleliaLogo.Margin = new Thickness(0, topSpacing, 0, 0);

        // Pressing return in the confirm field acts like tapping Continue.
        newPasswordLayout.ConfirmPasswordEntry.KeypadReturnKeyTapped += (sender, e) =>
        {
            buttonContinue.ButtonCommand.Execute(null);
        };
    }
}
