/*
 * Describes one document upload: user and application context, document type and name, keyword
 * pairs, and UploadFile items with name, type, content string and order.
 */
using System.Collections.Generic;

namespace NordaVo.Models
{
    public class UploadDocumentRequest
    {
        public string UserId { get; set; }
        public string ApplicationName { get; set; }
        public string TransactionName { get; set; }
        public string BusinessArea { get; set; }
        /// <summary>
        /// Set by the caller and not derived from UploadedFiles, so the two can differ.
        /// </summary>
        public int UploadedFileCount { get; set; }
        public string DocumentType { get; set; }
        public string DocumentName { get; set; }
        public List<UploadFile> UploadedFiles { get; set; }
        public List<KeyValuePair<string, string>> Keywords { get; set; }
    }

    public class UploadFile
    {
        public string FileName { get; set; }
        public string FileType { get; set; }
        public string FileContent { get; set; }
        public int FileOrder { get; set; }
    }
}
