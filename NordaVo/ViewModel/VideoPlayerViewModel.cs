/*
 * Holds the URL of a video to play, taken from the first navigation argument, and records the
 * screen view when the page appears.
 */
using NordaVo.Model;

namespace NordaVo.ViewModel
{
    public class VideoPlayerViewModel : BaseViewModel
    {
        #region Public Properties

        private string videoSourceUrl;
        public string VideoSourceUrl
        {
            get => this.videoSourceUrl;
            set => this.SetProperty(ref this.videoSourceUrl, value, nameof(VideoSourceUrl));
        }

        #endregion

        #region Public Methods

        public override void Init(params object[] args)
        {
            base.Init(args);
            // Nothing in this class sets IsLoading back to false.
            IsLoading = true;
            // Expects args[0] to be the video URL string.
            this.VideoSourceUrl = (string)args[0];
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            this.Navigator.CurrentPage = PageName.VIDEO_PLAYER;
            AnalyticsService.LogScreenToGoogleAnalytics("Featured_Video_Player");
        }

        #endregion
    }
}
