/*
 * Shows a PDF from the app's files directory by loading the bundled pdf.js viewer in a WebView and
 * pointing it at the document. A custom WebViewClient hands requests to a WebViewAssetLoader,
 * which serves /assets/ from the APK assets and /file/ from internal storage. The page is rebuilt
 * whenever FileName changes.
 */
using Android.Webkit;
using NordaVo.Controls;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using AndroidX.WebKit;

[assembly: Xamarin.Forms.ExportRenderer(typeof(CustomPDFWebView), typeof(NordaVo.Droid.Renderers.CustomPDFWebViewRenderer))]
namespace NordaVo.Droid.Renderers
{
    public class CustomPDFWebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        /// <summary>
        /// This is the host WebViewAssetLoader uses by default, so URLs built on it are answered by
        /// the loader instead of the network.
        /// </summary>
        const string appInternalAssets = "appassets.androidplatform.net";

        public CustomPDFWebViewRenderer(Android.Content.Context context) : base(context)
        {
        }
        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);
            Control.Settings.AllowUniversalAccessFromFileURLs = true;
            Control.Settings.AllowFileAccessFromFileURLs = true;
            LoadPdfDocument();
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CustomPDFWebView.FileName))
            {
                LoadPdfDocument();
            }
        }

        private void LoadPdfDocument()
        {
            var pdfView = this.Element as CustomPDFWebView;

            if (pdfView == null || string.IsNullOrWhiteSpace(pdfView.FileName))
            {
                return;
            }

            // For FileName "report.pdf", viewer.html loads from assets/pdfjs/web and is given
            // .../file//PdfDocs/report.pdf. The /file/ handler resolves that under FilesDir, which
            // is the same PdfDocs folder Utilities writes PDFs into.
            var url = $"https://{appInternalAssets}/assets/pdfjs/web/viewer.html?file=https://{appInternalAssets}/file//PdfDocs/{pdfView.FileName}";
            Control.LoadUrl(url);
        }

        protected override WebViewClient GetWebViewClient()
        {
            return new PreviewWebViewClient(this);
        }

        class PreviewWebViewClient : FormsWebViewClient
        {
            public PreviewWebViewClient(WebViewRenderer renderer) : base(renderer)
            {
                assetLoader = new WebViewAssetLoader.Builder().AddPathHandler("/assets/", new WebViewAssetLoader.AssetsPathHandler(renderer.Context))
                                                              .AddPathHandler("/file/", new WebViewAssetLoader.InternalStoragePathHandler(renderer.Context, renderer.Context.FilesDir))
                                                              .Build();
            }

            readonly WebViewAssetLoader assetLoader;

            public override WebResourceResponse ShouldInterceptRequest(Android.Webkit.WebView view, IWebResourceRequest request)
            {
                // The loader returns null for paths with no matching handler, and the WebView then
                // loads those requests normally.
                return assetLoader.ShouldInterceptRequest(request.Url);
            }
        }
    }
}
