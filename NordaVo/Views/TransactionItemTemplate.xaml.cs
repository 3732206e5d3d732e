namespace NordaVo.Views;

/// <summary>
/// One group of policy transactions under its heading.
/// </summary>
public partial class TransactionItemTemplate : ContentView
{
    public TransactionItemTemplate()
    {
        InitializeComponent();
    }
}
