/*
 * Code-behind for a XAML view whose constructor only builds its markup-defined content.
 */
namespace NordaVo.Views;

public partial class NotificationPreferencesLoadingCard : ContentView
{
    public NotificationPreferencesLoadingCard()
    {
        InitializeComponent();
    }
}
