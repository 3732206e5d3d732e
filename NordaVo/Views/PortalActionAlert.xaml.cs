namespace NordaVo.Views;

/// <summary>
/// The alert that sends the agent to the agent portal for a task the app cannot do.
/// </summary>
public partial class PortalActionAlert : ContentView
{
    public PortalActionAlert()
    {
        InitializeComponent();
    }

    public event EventHandler CloseTapped;

    private void OnCloseTapped(object sender, EventArgs e) => CloseTapped?.Invoke(this, e);
}
