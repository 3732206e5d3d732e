// Stand-in for the phone's web view: it renders nothing. It loads a page's HTML over HTTP from the hosts
// that AppSettings points at this machine (any other host fails to load), reports the page navigated, and
// answers the one script the app runs, which reads the page's HTML, as the browser's JSON text of it.
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Handlers;
using NordaVo.Utilities;

namespace NordaVo.Platform
{
    /// <summary>
    /// The handler of a web view on this host.
    /// </summary>
    public class StandInWebViewHandler : ViewHandler<IWebView, object>
    {
        private static readonly HttpClient Http = new();

        private static readonly JsonSerializerOptions BrowserJson = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static readonly IPropertyMapper<IWebView, StandInWebViewHandler> WebViewMapper = new PropertyMapper<IWebView, StandInWebViewHandler>(ViewMapper)
        {
            [nameof(IWebView.Source)] = (handler, view) => handler.Load(view)
        };

        public static readonly CommandMapper<IWebView, StandInWebViewHandler> WebViewCommandMapper = new(ViewCommandMapper)
        {
            [nameof(IWebView.EvaluateJavaScriptAsync)] = (handler, view, args) =>
                ((EvaluateJavaScriptAsyncRequest)args).SetResult(((EvaluateJavaScriptAsyncRequest)args).Script.Contains("document.documentElement.outerHTML") && handler.html != null
                    ? JsonSerializer.Serialize(handler.html, BrowserJson)
                    : "null")
        };

        private string html;

        public StandInWebViewHandler()
            : base(WebViewMapper, WebViewCommandMapper)
        {
        }

        protected override object CreatePlatformView() => new();

        private async void Load(IWebView view)
        {
            if (view.Source is not UrlWebViewSource source || !Uri.TryCreate(source.Url, UriKind.Absolute, out Uri page))
            {
                return;
            }

            html = null;
            try
            {
                if (AppSettings.HostAddresses.ContainsKey(page.Host))
                {
                    html = await Http.GetStringAsync(AppSettings.GetHostAddress(page.Host) + page.PathAndQuery.TrimStart('/'));
                }
            }
            catch (HttpRequestException)
            {
            }

            view.Navigated(WebNavigationEvent.NewPage, source.Url, html == null ? WebNavigationResult.Failure : WebNavigationResult.Success);
        }
    }
}
