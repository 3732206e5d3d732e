using Microsoft.Maui.Controls;
using NordaVo.ViewModels;

namespace NordaVo.Utilities
{
    /// <summary>
    /// Finds the page of a view model and binds them.
    /// </summary>
    public interface IPageLocator
    {
        Page ResolvePage(IViewModel viewModel, params object[] args);

        Page ResolvePage(Type viewModelType, params object[] args);
    }
}
