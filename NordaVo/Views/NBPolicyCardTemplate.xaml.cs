namespace NordaVo.Views;

/// <summary>
/// One new business policy: insured, status, policy number, product and submit date.
/// </summary>
public partial class NBPolicyCardTemplate : ContentView
{
    public NBPolicyCardTemplate()
    {
        InitializeComponent();
    }
}
