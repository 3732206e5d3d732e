using CommunityToolkit.Mvvm.Messaging;
using NordaVo.Utilities;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace NordaVo.ViewModels
{
    /// <summary>
    /// View model for previewing document pages before they are combined into a PDF and handed back
    /// for upload. Pages come either from a VisionKit scan as image streams, or one at a time from
    /// camera or gallery as file paths.
    /// </summary>
    public class PreviewDocumentViewModel : BaseViewModel
    {
        #region Private members

        private string documentSource;
        private string documentName;
        private bool iOSVisionKitAvailable;
        private ObservableCollection<DocumentPageInfo> documentPageList;
        private bool isDeleteDocumentPagePopupVisible;
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets a value indicating whether [ios vision kit available].
        /// </summary>
        /// <value><c>true</c> if [ios vision kit available]; otherwise, <c>false</c>.</value>
        public bool IOSVisionKitAvailable {
            get { return iOSVisionKitAvailable; }
            set { SetProperty(ref iOSVisionKitAvailable, value); } 
        }
        /// <summary>
        /// Gets or sets the document page list.
        /// </summary>
        /// <value>The document page list.</value>
        public ObservableCollection<DocumentPageInfo> DocumentPageList {
            get { return documentPageList; }
            set { SetProperty(ref documentPageList, value); }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is delete document page popup visible.
        /// </summary>
        /// <value><c>true</c> if this instance is delete document page popup visible; otherwise, <c>false</c>.</value>
        public bool IsDeleteDocumentPagePopupVisible {
            get { return isDeleteDocumentPagePopupVisible; }
            set { SetProperty(ref isDeleteDocumentPagePopupVisible, value); }
        }
        #endregion

        #region Lifecycle events
        public override void Init(params object[] args)
        {
            base.Init(args);

            // Init expects exactly this order: source, then either a stream list or a file path,
            // then an int used in the PDF name. With fewer than three arguments nothing is loaded
            // and DocumentPageList stays null.
            if (args == null || args.Length < 3)
                return;

            documentSource = (string)args[0];
            // The third argument must be a boxed int or the cast throws; for example 3 gives
            // "ScannedDocument3.pdf".
            documentName = $"ScannedDocument{(int)args[2]}.pdf";
            // The meaning of args[1] depends on this flag. "VisionKitScan" means a List<Stream>;
            // any other source means a single file path string.
            IOSVisionKitAvailable = documentSource == "VisionKitScan";

            if (IOSVisionKitAvailable)
                LoadScannedDocument((List<Stream>)args[1]);
            else
            {
                DocumentPageList = new ObservableCollection<DocumentPageInfo>();
                AddDocumentPage((string)args[1]);
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PreviewDocumentPage;
            UserActivityLogHandler.LogUserActivity((int)Models.UserActivityTypeEnum.flpv);
            AnalyticsHelper.LogEventsToGoogleAnalytics("Document Preview", "Requirement Upload", "Document Preview");
        }
        #endregion

        #region Functions

        /// <summary>
        /// Each page's ImageSource returns a new stream over the scanned bytes every time it is
        /// asked, and these pages carry no ImageLocation. That is why the continue command skips PDF
        /// generation for VisionKit pages.
        /// </summary>
        public void LoadScannedDocument(List<Stream> imageStreams)
        {
            List<DocumentPageInfo> imageList = new List<DocumentPageInfo>();

            imageStreams.ForEach(item => {
                var buffer = new MemoryStream();
                item.CopyTo(buffer);
                var bytes = buffer.ToArray();
                imageList.Add(new DocumentPageInfo() { ImageSource = ImageSource.FromStream(() => { return new MemoryStream(bytes); }) });
            });

            DocumentPageList = new ObservableCollection<DocumentPageInfo>(imageList);

        }

        #region Add pages command

        private ICommand addPagesCommand;

        /// <summary>
        /// Gets the add pages command.
        /// </summary>
        /// <value>The add pages command.</value>
        public ICommand AddPagesCommand
        {
            get
            {
                return addPagesCommand ?? (addPagesCommand = new Command(ExecuteAddPagesCommand));
            }
        }

        /// <summary>
        /// Executes the add pages command.
        /// </summary>
        private async void ExecuteAddPagesCommand()
        {
            FileResult result = null;


            // Only the source "Scan" opens the camera. Every other non-VisionKit source, such as a
            // picked file, opens the photo gallery.
            try
            {
                if (documentSource == "Scan")
                    result = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions() { Title = "" });
                else
                    result = await MediaPicker.PickPhotoAsync(new MediaPickerOptions() { Title = "" });
            }
            catch (Exception e)
            {
                Logger.LogError(e);
                return;
            }

            // A null result means the user cancelled the picker or camera, so no page is added.
            if (result == null)
                return;

            AddDocumentPage(result.FullPath);
        }

        /// <summary>
        /// Adds the document page.
        /// </summary>
        /// <param name="path">The path.</param>
        private void AddDocumentPage(string path)
        {
            // ImageLocation is kept alongside the image because PDF generation later reads pages
            // from their file paths, not from the ImageSource.
            DocumentPageList.Add(new DocumentPageInfo()
            {
                ImageSource = ImageSource.FromFile(path),
                ImageLocation = path,
            });
        }

        #endregion

        #region Delete page command

        private ICommand deletePageCommand;

        /// <summary>
        /// Gets the delete page command.
        /// </summary>
        /// <value>The delete page command.</value>
        public ICommand DeletePageCommand
        {
            get
            {
                return deletePageCommand ?? (deletePageCommand = new Command(() => { IsDeleteDocumentPagePopupVisible = true; }));
            }
        }

        #endregion

        #region Close delete page popup command

        private ICommand closeDeletePagePopupCommand;

        /// <summary>
        /// Gets the close delete page popup command.
        /// </summary>
        /// <value>The close delete page popup command.</value>
        public ICommand CloseDeletePagePopupCommand
        {
            get
            {
                return closeDeletePagePopupCommand ?? (closeDeletePagePopupCommand = new Command(() => { IsDeleteDocumentPagePopupVisible = false; }));
            }
        }

        /// <summary>
        /// Deletes the current page.
        /// </summary>
        /// <returns>The current page.</returns>
        /// <param name="page">Page.</param>
        public async Task DeleteCurrentPage(DocumentPageInfo page)
        {
            // The list is checked again after removal. Deleting the last page navigates back,
            // since an empty preview has nothing to continue with.
            if (!DocumentPageList.HasValidItem())
                return;

            DocumentPageList.Remove(page);

            if (!DocumentPageList.HasValidItem())
                await Navigator.NavigateBack();

            IsDeleteDocumentPagePopupVisible = false;
        }

        #endregion

        #region Document scan continue command

        private ICommand documentScanContinueCommand;

        /// <summary>
        /// Gets the document scan continue command.
        /// </summary>
        /// <value>The document scan continue command.</value>
        public ICommand DocumentScanContinueCommand
        {
            get
            {
                return documentScanContinueCommand ?? (documentScanContinueCommand = new Command(async () => { await ExecuteDocumentScanContinueCommand(); }));
            }
        }

        /// <summary>
        /// Executes the document scan continue command.
        /// </summary>
        /// <returns>The document scan continue command.</returns>
        private async Task ExecuteDocumentScanContinueCommand()
        {
            if (!DocumentPageList.HasValidItem())
                return;

            IsLoading = true;

            // The delay lets the loading indicator render before the PDF work begins.
            await Task.Delay(1000);

            try
            {
                // VisionKit pages have no file paths, so a PDF is generated only for picked or
                // captured images. The message is sent with documentName in both cases.
                if (!IOSVisionKitAvailable)
                    await NewBusinessHandler.GeneratePdfFromImages(DocumentPageList.Select(item => item.ImageLocation).ToList(), documentName);

                // Listeners on the "UPLOAD_DOCUMENT" channel receive the PDF file name. The
                // message is sent before navigating back so the previous page already has the name
                // when it reappears.
                WeakReferenceMessenger.Default.Send(new StringValueChangedMessage("UPLOAD_DOCUMENT", documentName));
                await Navigator.NavigateBack();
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
        #endregion
        #endregion
    }
}
