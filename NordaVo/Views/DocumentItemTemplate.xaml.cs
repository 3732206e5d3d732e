namespace NordaVo.Views;

/// <summary>
/// One correspondence document of a policy: its type, category and date.
/// </summary>
public partial class DocumentItemTemplate : ContentView
{
    public DocumentItemTemplate()
    {
        InitializeComponent();
    }
}
