// Stand-in for iText (itext7), which NuGet does not serve here: only the members the app calls to make a
// PDF of images. A document keeps the images added to it and, when it is closed, PdfSharpCore writes them
// to the writer's file, each on a page of its own, scaled down to fit the page and aligned as asked.
using PdfSharpCore.Drawing;

namespace iText.IO.Image
{
    /// <summary>
    /// An image's data.
    /// </summary>
    public class ImageData
    {
        internal ImageData(byte[] bytes) => Bytes = bytes;

        internal byte[] Bytes { get; }
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(byte[] bytes) => new ImageData(bytes);
    }
}

namespace iText.Kernel.Pdf
{
    /// <summary>
    /// Where a PDF is written.
    /// </summary>
    public class PdfWriter : IDisposable
    {
        public PdfWriter(string filename) => FileName = filename;

        internal string FileName { get; }

        public void Dispose()
        {
        }
    }

    public class PdfDocument
    {
        public PdfDocument(PdfWriter writer) => Writer = writer;

        internal PdfWriter Writer { get; }
    }
}

namespace iText.Layout.Properties
{
    public enum HorizontalAlignment
    {
        LEFT,
        CENTER,
        RIGHT
    }
}

namespace iText.Layout.Element
{
    using iText.IO.Image;
    using iText.Layout.Properties;

    /// <summary>
    /// An image element of a document.
    /// </summary>
    public class Image
    {
        public Image(ImageData data) => Data = data;

        internal ImageData Data { get; }

        internal HorizontalAlignment Alignment { get; private set; }

        public Image SetHorizontalAlignment(HorizontalAlignment alignment)
        {
            Alignment = alignment;
            return this;
        }
    }
}

namespace iText.Layout
{
    using iText.Kernel.Pdf;
    using iText.Layout.Element;
    using iText.Layout.Properties;

    /// <summary>
    /// A document of images, written to its PDF when closed.
    /// </summary>
    public class Document
    {
        private readonly PdfDocument pdfDocument;
        private readonly List<Image> images = new();

        public Document(PdfDocument pdfDocument) => this.pdfDocument = pdfDocument;

        public Document Add(Image image)
        {
            images.Add(image);
            return this;
        }

        public void Close()
        {
            using var document = new PdfSharpCore.Pdf.PdfDocument();
            foreach (Image image in images)
            {
                using XImage pageImage = XImage.FromStream(() => new MemoryStream(image.Data.Bytes));
                PdfSharpCore.Pdf.PdfPage page = document.AddPage();
                double scale = Math.Min(1, Math.Min(page.Width.Point / pageImage.PointWidth, page.Height.Point / pageImage.PointHeight));
                double width = pageImage.PointWidth * scale;
                double left = image.Alignment switch
                {
                    HorizontalAlignment.CENTER => (page.Width.Point - width) / 2,
                    HorizontalAlignment.RIGHT => page.Width.Point - width,
                    _ => 0
                };
                using XGraphics graphics = XGraphics.FromPdfPage(page);
                graphics.DrawImage(pageImage, left, 0, width, pageImage.PointHeight * scale);
            }

            // Written as a FileStream writes by default, letting others read the file meanwhile.
            using var file = new FileStream(pdfDocument.Writer.FileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            document.Save(file);
        }
    }
}
