/*
 * Exposes a ContentScrolled event raised through NotifyContentScrolled, with horizontal offset
 * fixed at 0.
 */
using System;

namespace NordaVo.Controls
{
    public class CustomWebView : WebView
    {
        public event EventHandler<ScrolledEventArgs> ContentScrolled;

        public void NotifyContentScrolled(double scrollY)
        {
            ContentScrolled?.Invoke(this, new ScrolledEventArgs(0, scrollY));
        }
    }
}
