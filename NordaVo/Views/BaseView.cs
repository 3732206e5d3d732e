using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// Base of the pages: PageContent is what the page shows, under the view model's alert popup, and the
/// view model hears when the page appears and disappears. PageLocator finds each page by its view model's name in this namespace.
/// </summary>
public class BaseView : ContentPage
{
    #region BindableProperties

    public static readonly BindableProperty PageContentProperty = BindableProperty.Create(nameof(PageContent), typeof(View), typeof(BaseView),
        propertyChanged: (bindable, oldValue, newValue) => ((BaseView)bindable).Content = new Grid { (View)newValue, new AlertPopup() });

    #endregion

    #region Properties

    public View PageContent { get => (View)GetValue(PageContentProperty); set => SetValue(PageContentProperty, value); }

    /// <summary>
    /// Gets the page's view model.
    /// </summary>
    public BaseViewModel CurrentViewModel => BindingContext as BaseViewModel;

    #endregion

    #region Public methods

    /// <summary>
    /// Sets up what depends on the view model, once PageLocator has bound it.
    /// </summary>
    public virtual void InitializeControls()
    {
    }

    #endregion

    #region Protected methods

    protected override void OnAppearing()
    {
        base.OnAppearing();
        CurrentViewModel?.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        CurrentViewModel?.OnDisappearing();
    }

    #endregion
}
