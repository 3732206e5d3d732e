/*
 * Declares screen navigation by PageName with arguments, steps back or back to the root, a root
 * reset, busy and current-page state, and MAUI's INavigation.
 */
using Microsoft.Maui.Controls;
using NordaVo.Models;

namespace NordaVo.Utilities
{
    /// <summary>
    /// Moves between the app's screens.
    /// </summary>
    public interface INavigationService
    {
        bool IsBusy { get; set; }

        PageName CurrentPage { get; set; }

        INavigation Navigation { get; }

        Task NavigateTo(PageName page, params object[] args);

        Task<Page> NavigateBack();

        Task NavigateBackToRootView();

        void ResetRootView();
    }
}
