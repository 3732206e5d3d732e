/*
 * Code-behind for a popup whose close tap hides it by clearing a flag on its HomeViewModel binding
 * context.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class BiometricsLoginSetupPopup : PopupBaseView
{
	public BiometricsLoginSetupPopup()
	{
		InitializeComponent();
	}

    /// <summary>
    /// Does nothing unless the binding context is a HomeViewModel.
    /// </summary>
    void OnClosePopupTapped(object sender, EventArgs e)
    {
        //hide setup popup view
        if (this.BindingContext as HomeViewModel is HomeViewModel viewModel)
        {
            viewModel.IsSetupBiometricsLoginPopupVisible = false;
        }
    }
}
