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
}
