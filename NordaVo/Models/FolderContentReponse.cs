/*
 * An internal model of one content item: its ID, status, title, summary and value, all held as
 * strings.
 */
namespace NordaVo.Models;

internal class FolderContentReponse
{
    public string ContentID { get; set; }

    public string ContentStatus { get; set; }

    public string Title { get; set; }

    public string Summary { get; set; }

    public string ContentValue { get; set; }
}
