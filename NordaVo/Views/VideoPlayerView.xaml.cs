using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// A featured video.
/// </summary>
public partial class VideoPlayerView : LoggedInBaseView
{
    public VideoPlayerView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The video's page has loaded, or failed to.
    /// </summary>
    private void OnVideoNavigated(object sender, WebNavigatedEventArgs e) => ((BaseViewModel)BindingContext).IsLoading = false;
}
