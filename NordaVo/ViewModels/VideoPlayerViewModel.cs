/*
 * Holds the video URL taken from the first navigation argument for the bound player page.
 * IsLoading is turned on in Init and nothing in this class clears it. ExitVideoPlayer is a
 * bindable flag that this class never sets.
 */
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels;

public class VideoPlayerViewModel : BaseViewModel
{
    #region UI BINDING VARIABLES

    private string videoSourceUrl;
    public string VideoSourceUrl
    {
        get { return videoSourceUrl; }
        set { SetProperty(ref videoSourceUrl, value); }
    }

    private bool exitVideoPlayer;
    public bool ExitVideoPlayer
    {
        get { return exitVideoPlayer; }
        set { SetProperty(ref exitVideoPlayer, value); }
    }

    #endregion

    #region BASE METHODS

    public override void Init(params object[] args)
    {
        base.Init(args);

        IsLoading = true;
        // args[0] must be present and must be a string.
        VideoSourceUrl = (string)args[0];
    }

    public override void OnAppearing()
    {
        base.OnAppearing();

        Navigator.CurrentPage = PageName.VideoPlayerPage;
        AnalyticsHelper.LogScreenToGoogleAnalytics("Featured_Video_Player");
    }

    #endregion
}
