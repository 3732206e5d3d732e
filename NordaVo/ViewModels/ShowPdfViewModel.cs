/*
 * Downloads a PDF described by a Document or a Uri, saves it through PlatformHelper and exposes
 * the saved path and name for display and sharing. Init runs the whole flow as async void, so the
 * view sees progress only through IsLoading, IsDocumentAvailable and DocumentName. Any exception
 * is logged, and IsLoading is always reset at the end. The saved file lives until back navigation,
 * which deletes it.
 */
namespace NordaVo.ViewModels
{
    public class ShowPdfViewModel : BaseViewModel
    {
        #region Public fields

        /// <summary>
        /// Null until a download is saved, and it stays null on the demo and failure paths;
        /// File.Exists returns false for null, so back navigation then deletes nothing.
        /// </summary>
        public string filePath;
        #endregion

        #region Private fields

        private Document document;
        private Uri documentUri;
        private string documentName;
        private bool isDocumentAvailable;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the name of the document.
        /// </summary>
        /// <value>The name of the document.</value>
        public string DocumentName {
            get { return documentName; }
            set { SetProperty(ref documentName, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is document available.
        /// </summary>
        /// <value><c>true</c> if this instance is document available; otherwise, <c>false</c>.</value>
        public bool IsDocumentAvailable {
            get { return isDocumentAvailable; }
            set { SetProperty(ref isDocumentAvailable, value); }
        }
        #endregion

        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                IsDocumentAvailable = HasBackNavigation = HasRightNavigationIcon = true;
                RightNavigationIconSource = "ShareIcon";
                IsLoading = true;

                if(args.HasValidItem(true))
                {
                    // A Document takes precedence; the Uri is only tried when args[0] is not a
                    // Document, so at most one of the two is set.
                    document = args[0] as Document;

                    if (document == null)
                        documentUri = args[0] as Uri;
                }

                if ((document == null) && (documentUri == null))
                {
                    IsDocumentAvailable = false;
                    return;
                }

                SetPageTitle();

                // For the demo account with a demo document the download is skipped: after a
                // two-second wait only DocumentName is set, and IsDocumentAvailable stays true
                // with no saved file.
                if ((BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO") && (document is not null) && document.DocumentID == "AGENTDEMO")
                {
                    await Task.Delay(2000);
                    DocumentName = document.DocumentName;
                    return;
                }

                MemoryStream documentStream = await GetPdfStream();

                if (documentStream == null)
                {
                    IsDocumentAvailable = false;
                    return;
                }

                // For a Uri source the document is null, so the file name is built from a null
                // name.
                var fileName = Helpers.GetFormattedPdfFileName(document?.DocumentName);
                filePath = PlatformHelper.SavePdf(documentStream, fileName);

                // A blank path from SavePdf is treated the same as a failed download.
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    IsDocumentAvailable = false;
                    return;
                }

                DocumentName = fileName;
            }
            catch (Exception e)
            {
                Logger.LogError(e);
            }
            finally
            {
                IsLoading = false;
            }
            
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.ShowPdfPage;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Show_Pdf");
        }

        #region Private methods

        /// <summary>
        /// Sets the title of the page.
        /// </summary>
        private void SetPageTitle()
        {

            if (string.IsNullOrWhiteSpace(document?.DocumentName))
            {
                PageTitle = "Document";
                return;
            }

            var documentName = document.DocumentName;

            // The check lowers the case first, so Claim.PDF is kept as is while Claim becomes
            // Claim.pdf.
            if (!documentName.ToLower().Contains(".pdf"))
                documentName += ".pdf";

            // Names longer than 15 characters keep only their last 15, taken from the unsuffixed
            // name: PolicyScheduleSummary (21 characters) becomes ...ScheduleSummary, while
            // shorter names use the suffixed copy.
            PageTitle = document.DocumentName.Length > 15 ? "..." + document.DocumentName[(document.DocumentName.Length - 15)..] : documentName;
        }

        /// <summary>
        /// Gets the PDF stream.
        /// </summary>
        /// <returns>The PDF stream.</returns>
        private async Task<MemoryStream> GetPdfStream()
        {
            try
            {
                ServiceResponse<MemoryStream> response = new ServiceResponse<MemoryStream>();

                if (document != null)
                    response = await ClientPolicyHandler.DownloadDocument(document.DocumentID);
                else if (documentUri != null)
                    response = await ClientPolicyHandler.DownloadDocument(documentUri);

                // A failed call or a null result both yield null, which Init turns into
                // IsDocumentAvailable being false.
                if (!HandleServiceCallErrors(response) || response.Result == null)
                    return null;

                return response.Result;
            }
            catch(Exception e)
            {
                Logger.LogError(e);
                return null;
            }
        }

        protected override async Task ExecuteNavigateBackCommand()
        {
            // The saved copy is removed before leaving, so viewing a document does not leave its
            // PDF on the device.
            if (File.Exists(filePath))
                File.Delete(filePath);

            await base.ExecuteNavigateBackCommand();
        }
        #endregion
    }
}
