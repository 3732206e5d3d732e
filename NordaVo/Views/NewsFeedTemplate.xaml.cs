/*
 * Re-raises OnNewsFeedTapped calls as the public NewsFeedTapped event, with this view as sender.
 */
using System;
using Microsoft.Maui.Controls;

namespace NordaVo.Views
{
    public partial class NewsFeedTemplate : ContentView
    {
        public event EventHandler NewsFeedTapped;
        public NewsFeedTemplate()
        {
            InitializeComponent();
        }

        private void OnNewsFeedTapped(object sender, EventArgs e)
        {
            // Skips raising when nobody has subscribed.
            NewsFeedTapped?.Invoke(this, e);
        }
    }
}
