/*
 * Code-behind for a logged-in page: it hands its scroll view to the base view, passes scroll
 * events to the base handler, and has the view model fill agency details when agency text changes.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

public partial class MailingPreferencesView : LoggedInBaseView
{
    private double prevScrollY = 0;
    /// <summary>
    /// Returns a new instance on each access when BindingContext is null or another type.
    /// </summary>
    private MailingPreferencesViewModel MailingPreferencesVM { get => BindingContext as MailingPreferencesViewModel ?? new MailingPreferencesViewModel(); }

    public MailingPreferencesView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
    }

    #region EVENTS

    private void OnPageScrolled(object sender, ScrolledEventArgs e)
    {
        // The base handler returns the value kept for the next event, so prevScrollY carries state
        // between scroll events.
        prevScrollY = OnContentScrolled(e, prevScrollY);
    }

    private void OnAgencySelected(object sender, TextChangedEventArgs e)
    {
        MailingPreferencesVM.FillSelectedAgencyDetails();
    }

    #endregion EVENTS
}
