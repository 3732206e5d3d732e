/*
 * Collects the pages of a document to be uploaded, shows them for preview, and turns them into a
 * PDF. Init fills DocumentPageList in one of two ways: from in-memory image streams for the
 * "VisionKitScan" source, or from a first image file path for any other source. The add-pages
 * command appends images from the camera or the gallery, and pages are removed after a
 * confirmation popup. The continue command writes file-based pages into one PDF, sends its name
 * over MessagingCenter as "UPLOAD_DOCUMENT" and navigates back. All of these share
 * DocumentPageList, documentSource and documentName, so Init must run before any command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using NordaVo.Model;
using NordaVo.Utility;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace NordaVo.ViewModel
{
    public class PreviewDocumentViewModel : BaseViewModel
    {
        #region Private Members

        /// <summary>
        /// Source tag set by Init: "VisionKitScan", "Scan" or another value. It chooses how pages
        /// are loaded, whether new pages come from the camera, and whether page images are deleted
        /// after the PDF is saved.
        /// </summary>
        private string documentSource;
        /// <summary>
        /// Name of the generated PDF file, which is also the payload of the upload message.
        /// </summary>
        private string documentName;
        private bool iOSVisionKitAvailable;
        private ObservableCollection<DocumentPageInfo> documentPageList;
        private bool isDeleteDocumentPagePopupVisible;

        #endregion

        #region Public Properties

        public bool IOSVisionKitAvailable
        {
            get { return iOSVisionKitAvailable; }
            set { SetProperty(ref iOSVisionKitAvailable, value); }
        }

        public ObservableCollection<DocumentPageInfo> DocumentPageList
        {
            get { return documentPageList; }
            set { SetProperty(ref documentPageList, value); }
        }

        public bool IsDeleteDocumentPagePopupVisible
        {
            get { return isDeleteDocumentPagePopupVisible; }
            set { SetProperty(ref isDeleteDocumentPagePopupVisible, value); }
        }

        #endregion

        #region Override Methods

        public override void Init(params object[] args)
        {
            base.Init(args);

            // With fewer than three arguments nothing is set, and DocumentPageList stays null.
            if (args == null || args.Count() < 3)
            {
                return;
            }

            documentSource = (string)args[0];
            // args[2] is unboxed as an int, so a value of 3 gives "ScannedDocument3.pdf".
            documentName = $"ScannedDocument{(int)args[2]}.pdf";
            IOSVisionKitAvailable = documentSource == "VisionKitScan";
            if (IOSVisionKitAvailable)
            {
                // In this mode args[1] is a List<Stream> of scanned images, not a file path.
                LoadScannedDocument((List<Stream>)args[1]);
                return;
            }

            // Every other source starts a fresh list whose first page is the image file at
            // args[1].
            DocumentPageList = new ObservableCollection<DocumentPageInfo>();
            AddDocumentPage((string)args[1]);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PreviewDocumentPage;
            UserActivityLogHandler.LogUserActivity(UserActivityLogType.PreviewDocument, deviceType: "");
            AnalyticsService.LogEventsToGoogleAnalytics("Document Preview", "Requirement Upload", "Document Preview", 0);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads each stream fully into a byte array and wraps it in an ImageSource. That
        /// ImageSource's factory opens a new MemoryStream over the bytes on every call, so the
        /// image can be loaded again without relying on the original stream's position. Pages built
        /// here have no ImageLocation, and the continue command does not call GeneratePdf in this
        /// mode.
        /// </summary>
        public void LoadScannedDocument(List<Stream> imageStreams)
        {
            var imageList = new List<DocumentPageInfo>();
            imageStreams.ForEach(item =>
            {
                var buffer = new MemoryStream();
                item.CopyTo(buffer);
                var bytes = buffer.ToArray();
                imageList.Add(new DocumentPageInfo
                {
                    ImageSource = ImageSource.FromStream(() => new MemoryStream(bytes))
                });
            });
            // Replaces the whole collection instead of adding to it, so any earlier pages are
            // dropped.
            DocumentPageList = new ObservableCollection<DocumentPageInfo>(imageList);
        }

        #endregion

        #region Commands

        private ICommand addPagesCommand;
        public ICommand AddPagesCommand =>
            addPagesCommand ?? (addPagesCommand = new Command(ExecuteAddPagesCommand));

        async void ExecuteAddPagesCommand()
        {
            await CrossMedia.Current.Initialize();

            // The "Scan" source adds pages with the camera; every other source picks from the
            // gallery. A denied permission or a missing camera adds no page.
            MediaFile selectedImageFile;
            try
            {
                selectedImageFile = documentSource == "Scan" ?
                    await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                    {
                        PhotoSize = PhotoSize.Medium,
                    }) :
                    await CrossMedia.Current.PickPhotoAsync(new PickMediaOptions
                    {
                        PhotoSize = PhotoSize.Medium
                    });
            }
            catch (Exception)
            {
                return;
            }

            if (selectedImageFile == null)
            {
                return;
            }

            // The picked or captured image is added by its file path, which GeneratePdf later
            // reads through ImageLocation.
            AddDocumentPage(selectedImageFile.Path);
        }

        /// <summary>
        /// Requires DocumentPageList to be non-null. ImageLocation keeps the path so the page can
        /// be drawn into the PDF and, for the "Scan" source, deleted afterwards.
        /// </summary>
        private void AddDocumentPage(string path)
        {
            DocumentPageList.Add(new DocumentPageInfo
            {
                ImageSource = ImageSource.FromFile(path),
                ImageLocation = path
            });
        }

        /// <summary>
        /// Only shows the confirmation popup; the page itself is removed in DeleteCurrentPage.
        /// </summary>
        private ICommand deletePageCommand;
        public ICommand DeletePageCommand =>
            deletePageCommand ?? (deletePageCommand = new Command(() =>
            {
                IsDeleteDocumentPagePopupVisible = true;
            }));


        private ICommand closeDeletePagePopupCommand;
        public ICommand CloseDeletePagePopupCommand =>
           closeDeletePagePopupCommand ?? (closeDeletePagePopupCommand = new Command(() =>
           {
               IsDeleteDocumentPagePopupVisible = false;
           }));

        /// <summary>
        /// Does nothing when HasValidItem is false for the list. If removing the page leaves no
        /// valid item, the method navigates back. After a removal the popup is hidden.
        /// </summary>
        public async Task DeleteCurrentPage(DocumentPageInfo page)
        {
            if (!DocumentPageList.HasValidItem())
            {
                return;
            }

            DocumentPageList.Remove(page);

            if (!DocumentPageList.HasValidItem())
            {
                await Navigator.NavigateBack();
            }

            IsDeleteDocumentPagePopupVisible = false;
        }

        private ICommand documentScanContinueCommand;
        public ICommand DocumentScanContinueCommand =>
        documentScanContinueCommand ?? (documentScanContinueCommand = new Command(async () =>
        {
            await ExecuteDocumentScanContinueCommand();
        }));

        /// <summary>
        /// Runs only when the list has a valid item. The loader is shown for a fixed one-second
        /// delay before any work starts. An exception ends the remaining steps and is swallowed,
        /// and finally clears the loader.
        /// </summary>
        private async Task ExecuteDocumentScanContinueCommand()
        {
            if (!DocumentPageList.HasValidItem())
            {
                return;
            }

            IsLoading = true;

            await Task.Delay(1000);

            try
            {

                // VisionKit pages have no file path to draw, so only file-based pages are written
                // to a PDF here.
                if (!IOSVisionKitAvailable)
                {
                    GeneratePdf();
                }

                // Sends only the file name. When GeneratePdf ran, the PDF sits in the documents
                // folder under that name.
                MessagingCenter.Send(this, "UPLOAD_DOCUMENT", documentName);
                await Navigator.NavigateBack();
            }
            catch (Exception)
            {

            }
            finally
            {
                IsLoading = false;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds one PDF page per list entry, in list order. Each image is drawn stretched to the
        /// page's full width and height, so its own aspect ratio is not kept. The document is saved
        /// to the user's documents folder under documentName.
        /// </summary>
        private void GeneratePdf()
        {
            PdfDocument document;

            try
            {
                document = new PdfDocument();

                DocumentPageList.ForEach(item => {
                    var page = document.AddPage();
                    var image = XImage.FromFile(item.ImageLocation);
                    var gfx = XGraphics.FromPdfPage(page);
                    gfx.DrawImage(image, 0, 0, page.Width, page.Height);
                });

                var filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), documentName);
                document.Save(filePath);

                // Camera captures are deleted once the PDF has been saved; gallery images are left
                // in place.
                if(documentSource == "Scan")
                    DocumentPageList.ForEach(item => File.Delete(item.ImageLocation));
            }
            catch(Exception)
            {
                // The error reaches ExecuteDocumentScanContinueCommand, whose catch stops the flow
                // before the upload message is sent.
                throw;
            }

        }

        #endregion
    }
}
