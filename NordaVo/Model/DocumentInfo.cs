/*
 * DocumentInfo pairs a file name and location with a Xamarin.Essentials FileResult.
 * DocumentPageInfo pairs an image source with its storage location.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace NordaVo.Model
{
    public class DocumentInfo
    {
        public string FileName { get; set; }
        public string FileLocation { get; set; }
        public FileResult FileResult { get; set; }
    }

    public class DocumentPageInfo
    {
        public ImageSource ImageSource { get; set; }
        public string ImageLocation { get; set; }
    }
}
