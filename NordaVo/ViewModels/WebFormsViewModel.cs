/*
 * Binds a web form page whose title comes from contentTitle. The title also picks one of two form
 * addresses for WebSourceUrl. Back navigation only sets NavigateBack.
 */
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels;

public class WebFormsViewModel : BaseViewModel
{
    #region BASE METHODS

    public override async void Init(params object[] args)
    {
        try
        {
            base.Init(args);

            HasBackNavigation = IsLoading = true;
            PageTitle = contentTitle;

            AnalyticsHelper.LogScreenToGoogleAnalytics(contentTitle);
            // Exact, case-sensitive match: only "Quick Quote" gets the first address, and any
            // other title gets the second.
            WebSourceUrl = PageTitle == "Quick Quote" ? "https://forms.example/quote/FormPostAuth0.aspx?UserConnection=AgentsDB" : "https://forms.example/agent/sso/igo-eapp";
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            IsLoading = false;
        }
    }

    public override void OnAppearing()
    {
        base.OnAppearing();

        Navigator.CurrentPage = PageName.WebFormsPage;
    }

    #endregion

    #region COMMAND METHODS

    protected override async Task ExecuteNavigateBackCommand()
    {
        // Only raises the NavigateBack flag and leaves handling to whatever binds it.
        NavigateBack = true;
        await Task.Delay(0);
    }

    #endregion
}
