using Microsoft.Maui.Storage;

namespace NordaVo.Models
{
    /// <summary>
    /// Document information class
    /// </summary>
    public class DocumentInfo
    {
        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// Gets or sets the file location.
        /// </summary>
        public string FileLocation { get; set; }
        /// <summary>
        /// Gets or sets the file result.
        /// </summary>
        public FileResult FileResult { get; set; }
    }
}
