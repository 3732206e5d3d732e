/*
 * Downloads a PDF for either a Document or a Uri, saves a local copy for viewing, and deletes that
 * copy when the user navigates back. Init picks the source from its first argument, sets the page
 * title, fetches the stream through GetPdfStream and keeps the saved path in filePath.
 * ExecuteNavigateBackCommand later reads filePath to delete the copy. IsDocumentAvailable turns
 * false when there is nothing to show, and IsLoading is cleared however Init ends.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;
using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class ShowPdfViewModel : BaseViewModel
    {
        /// <summary>
        /// Path of the saved copy. It stays null until a save returns a path, and it is deleted on
        /// back navigation.
        /// </summary>
        public string filePath;

        #region Constructors

        public ShowPdfViewModel()
        {
        }

        #endregion

        #region Private Members

        private Document document;
        private Uri documentUri;
        private string documentName;
        private bool isDocumentAvailable;

        #endregion

        #region Public Properties

        public string DocumentName
        {
            get { return documentName; }
            set { SetProperty(ref documentName, value); }
        }

        public bool IsDocumentAvailable
        {
            get { return isDocumentAvailable; }
            set { SetProperty(ref isDocumentAvailable, value); }
        }
        #endregion

        #region Override Methods

        /// <summary>
        /// This is async void, so callers do not wait for the download, and the catch swallows
        /// every exception.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);
                IsDocumentAvailable = true;
                HasBackNavigation = HasRightNavigationIcon = true;
                RightNavigationIconSource = "ShareIcon";
                IsLoading = true;

                // A Document argument takes priority; the argument is read as a Uri only when it
                // is not a Document.
                if (args.HasValidItem(true))
                {
                    document = args[0] as Document;
                    if (document == null)
                    {
                        documentUri = args[0] as Uri;
                    }
                }

                if (document == null && documentUri == null)
                {
                    IsDocumentAvailable = false;
                    return;
                }

                SetPageTitle();

                // For the demo login opening the demo document, nothing is downloaded: after a
                // two-second wait only the name is shown. ToUpper makes the user id match
                // regardless of case.
                if (BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO" && document != null && document.DocumentID == "AGENTDEMO")
                {
                    await Task.Delay(2000);
                    DocumentName = document.DocumentName;

                    return;
                }

                var pdfStream = await GetPdfStream();

                if (pdfStream == null)
                {
                    IsDocumentAvailable = false;
                    return;
                }

                // A Uri source passes a null name here.
                var fileName = Helpers.GetFormattedPdfFileName(document?.DocumentName);
                

                filePath = UtilityService.SavePdf(pdfStream, fileName);

                // SavePdf reports failure with a blank result and a permission request with the
                // value "permissionrequest". In the permission case the page is left instead of
                // showing that no document is available.
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    IsDocumentAvailable = false;
                    return;
                }else if(filePath == "permissionrequest")
                {
                    await Navigator.NavigateBack();
                    return;
                }

                DocumentName = fileName;
            }
            catch (Exception)
            {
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
            AnalyticsService.LogScreenToGoogleAnalytics("Show_Pdf");
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A blank name gives the title "Document". A name without ".pdf" in any case gets it
        /// appended, so "Policy" becomes "Policy.pdf". A name longer than 15 characters shows "..."
        /// followed by its last 15 characters, taken from the name without the appended extension.
        /// For example, a 20-character name keeps characters 6 to 20.
        /// </summary>
        private void SetPageTitle()
        {
            if (string.IsNullOrWhiteSpace(document?.DocumentName))
            {
                PageTitle = "Document";
                return;
            }

            var title = document.DocumentName;

            if (!title.ToLower().Contains(".pdf"))
            {
                title += ".pdf";
            }

            PageTitle = document.DocumentName.Length > 15 ? $"...{document.DocumentName.Substring(document.DocumentName.Length - 15, 15)}" : title;
        }

        /// <summary>
        /// Downloads by DocumentID for a Document, otherwise by the URI. An error handled by
        /// HandleServiceCallErrors, a null Result or an exception yields null, which Init treats as
        /// no document.
        /// </summary>
        private async Task<MemoryStream> GetPdfStream()
        {
            try
            {
                var response = new ServiceResponse<MemoryStream>();

                if (document != null)
                {
                    response = await ClientPolicyHandler.DownloadDocument(document.DocumentID);
                }
                else if (documentUri != null)
                {
                    response = await ClientPolicyHandler.DownloadDocument(documentUri);
                }

                if (!this.HandleServiceCallErrors(response, true) || response.Result == null)
                {
                    return null;
                }

                return response.Result;
            }
            catch (Exception)
            {
                return null;
            }
        }

        #endregion

        #region Command Methods
        protected async override Task ExecuteNavigateBackCommand()
        {
            // File.Exists returns false for a null path, so nothing is deleted when no copy was
            // saved.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            await base.ExecuteNavigateBackCommand();
        }
        #endregion
    }
}
