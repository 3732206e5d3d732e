using Microsoft.Maui.Handlers;
using NordaVo.Controls;
using NordaVo.Utilities;

namespace NordaVo.Handlers;

public class CustomWebViewHandler
{
    #region Public Methods
    public static void InitializeCustomWebView()
    {
        // Every WebView passes through this mapping, but only CustomWebView instances are set up.
        WebViewHandler.Mapper.AppendToMapping("CustomWebView", (handler, view) =>
        {
            try
            {
                if (view is CustomWebView webView)
                {
                    // Enable JavaScript support
                    handler.PlatformView.Settings.JavaScriptEnabled = true;
                    // Allow WebView to access all the User files and media present in users storage.
                    handler.PlatformView.Settings.AllowFileAccess = true;
                    // Allow WebView to access URLs that begin with the file:// scheme.
                    handler.PlatformView.Settings.AllowFileAccessFromFileURLs = true;
                    // Keep pages loaded from file:// URLs from accessing content of other origins
                    handler.PlatformView.Settings.AllowUniversalAccessFromFileURLs = false;
                    // Sets Webview as transparent 
                    handler.PlatformView.SetBackgroundColor(Android.Graphics.Color.Transparent);
                    // Disable multiple windows
                    handler.PlatformView.Settings.SetSupportMultipleWindows(false);
                    // A new handler is added each time this mapping runs for the view.
                    handler.PlatformView.ScrollChange += (send, e) =>
                    {
                        webView.NotifyContentScrolled(e.ScrollY);
                    };
                }
            }
            catch (Exception ex)
            {
                DependencyProvider.Instance.GetInstance<IAppLogService>().LogError(ex, false);
            }
        });
    }
    #endregion public Static Methods
}
