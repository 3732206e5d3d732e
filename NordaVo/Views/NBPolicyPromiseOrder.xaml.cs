using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// The policy promise order: where the policy promise is mailed.
/// </summary>
public partial class NBPolicyPromiseOrder : ContentView
{
    public NBPolicyPromiseOrder()
    {
        InitializeComponent();
    }

    public event EventHandler CloseTapped;

    private void OnCloseTapped(object sender, EventArgs e) => CloseTapped?.Invoke(sender, e);

    /// <summary>
    /// Orders the policy promise to the chosen address.
    /// </summary>
    private async void OnPlaceOrderTapped(object sender, EventArgs e) => await ((NewBusinessPolicyDetailsViewModel)BindingContext).RequestPolicyPromise();
}
