/*
 * Groups documents for display. CorrespondenceDocs holds DocumentRoot groups, and each group has a
 * title, a policy number and its documents. Both containers start with empty lists, so items can
 * be added without a null check.
 */
using Newtonsoft.Json;
namespace NordaVo.Models;
public class Document : BaseModel
{
    public string PolicyNumber { get; set; }

    public string DocumentName { get; set; }

    public string DocumentID { get; set; }

    public string DocumentType { get; set; }

    public DateTime DocumentDate { get; set; }

    bool isNewDocument;

    /// <summary>
    /// Read from the JSON key "IsNew". The setter raises a change notification on every assignment,
    /// even when the value does not change.
    /// </summary>
    [JsonProperty("IsNew")]
    public bool IsNewDocument
    {
        get { return isNewDocument; }
        set
        {
            isNewDocument = value;
            OnPropertyChanged(nameof(IsNewDocument));
        }
    }

    public string DocumentDateFormatted { get; set; }
}

public class DocumentRoot
{
    public DocumentRoot()
    {
        Docs = new List<Document>();
    }

    public string Title { get; set; }

    public string PolicyNumber { get; set; }

    public List<Document> Docs { get; set; }
}

public class CorrespondenceDocs
{
    public CorrespondenceDocs()
    {
        Documents = new List<DocumentRoot>();
    }

    public List<DocumentRoot> Documents { get; set; }
}
