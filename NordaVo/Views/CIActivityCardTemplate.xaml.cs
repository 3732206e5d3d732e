/*
 * Card for one ActivityFeed item whose taps go to the page's view model: bookmark, phone and email
 * taps look up a BaseViewModel among the card's ancestors and hand it the item or its contact
 * details, while tapping the card body only toggles the details.
 */
using NordaVo.ViewModels;
using NordaVo.Models;

namespace NordaVo.Views;

public partial class CIActivityCardTemplate : ContentView
{
    public CIActivityCardTemplate()
    {
        InitializeComponent();
    }

    private void OnBookmarkIconTapped(object sender, EventArgs e)
    {
        // Only an ActivityFeed binding context can be bookmarked; any other context makes the tap
        // do nothing.
        if (BindingContext is not ActivityFeed activityFeed)
            return;

        var viewModelInstance = GetViewModelInstance();
        if (viewModelInstance is null)
            return;
        viewModelInstance.UpdateBookmarkItem(activityFeed);
    }
    /// <summary>
    /// Shows or hides the activity's details: its description, the client's phone and email.
    /// </summary>
    private void OnCardTapped(object sender, TappedEventArgs e) => detailsLayout.IsVisible = !detailsLayout.IsVisible;

    /// <summary>
    /// When no view model is found, the null-conditional skips the whole call, cast included.
    /// </summary>
    private void OnPhoneTapped(object sender, TappedEventArgs e) => GetViewModelInstance()?.PhoneDiallerCommand.Execute(((ActivityFeed)BindingContext).ClientPhone);

    private void OnEmailTapped(object sender, TappedEventArgs e) => GetViewModelInstance()?.EmailClientCommand.Execute(((ActivityFeed)BindingContext).ClientEmail);

    BaseViewModel GetViewModelInstance()
    {
      // Checks the direct parent's context first, then the context three levels up, and gives null
      // when neither is a BaseViewModel.
      if(Parent.BindingContext is BaseViewModel viewModel)
        {
            return viewModel;
        }
        else if(Parent.Parent.Parent.BindingContext is BaseViewModel vmodel)
        {
            return vmodel;
        }
        return null;
    }
}
