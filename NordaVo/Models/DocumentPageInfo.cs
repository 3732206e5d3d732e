using Microsoft.Maui.Controls;

namespace NordaVo.Models
{
    /// <summary>
    /// Document page info.
    /// </summary>
    public class DocumentPageInfo
    {
        /// <summary>
        /// Gets or sets the image source.
        /// </summary>
        public ImageSource ImageSource { get; set; }
        /// <summary>
        /// Gets or sets the image location.
        /// </summary>
        public string ImageLocation { get; set; }
    }
}
