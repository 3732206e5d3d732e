/*
 * Code-behind for a card whose switch forwards each toggle to the bound PreferencesViewModel's
 * biometrics command, and ignores toggles under any other binding context.
 */
using Microsoft.Maui.Controls;
using NordaVo.ViewModels;

namespace NordaVo.Views
{
    public partial class BiometricsLoginSwitchCard : ContentView
    {
        public BiometricsLoginSwitchCard()
        {
            InitializeComponent();
        }

        // Event handler for the switch toggled event
        private void OnSwitchToggled(object sender, ToggledEventArgs e)
        {
            if (BindingContext is PreferencesViewModel viewModel)
            {
                // The command gets null, so the switch's new value in e is not passed on.
                viewModel.ToggleBiometricsSwitchCommand.Execute(null);
            }
        }
    }
}
