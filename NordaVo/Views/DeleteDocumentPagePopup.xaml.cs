/*
 * Popup view that relays a delete-page click to subscribers by raising DeletePageClicked with the
 * original sender and arguments.
 */
using Microsoft.Maui.Controls.Xaml;

namespace NordaVo.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class DeleteDocumentPagePopup : PopupBaseView
{
    public DeleteDocumentPagePopup()
    {
        InitializeComponent();
    }

    public event EventHandler DeletePageClicked;

    private void OnDeletePageClicked(object sender, EventArgs e)
    {
        // Nothing is raised when no handler has subscribed.
        DeletePageClicked?.Invoke(sender, e);
    }
}
