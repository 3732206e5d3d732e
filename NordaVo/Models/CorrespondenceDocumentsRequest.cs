/*
 * A single request for correspondence documents. It carries agency, agent and base-shop numbers, a
 * filter type and value, one or many document types, and a date range as strings. It also holds a
 * sort field and direction, page number and size, a viewed-status filter, and several boolean
 * user-role and option flags.
 */
namespace NordaVo.Models;

public class CorrespondenceDocumentsRequest
{
    public List<string> AgencyNumbers { get; set; }

    public List<string> AgentNumbers { get; set; }

    public int FilterType { get; set; }

    public string FilterValue { get; set; }

    public string DocumentType { get; set; }

    public List<string> DocumentTypes { get; set; }

    public string StartDate { get; set; }

    public string EndDate { get; set; }

    public string SortField { get; set; }

    public int SortDirection { get; set; }

    public int PageNumber { get; set; }

    public int PageSize { get; set; }

    public int ViewedStatus { get; set; }

    public bool IsFetchPolicyDocuments { get; set; }

    public bool IsImoUser { get; set; }

    public bool IsGAMgaUser { get; set; }

    public bool IsEllatecAffiliation { get; set; }

    public bool SelectedValue { get; set; }

    public bool DdlValue { get; set; }

    public List<string> BaseshopNumbers { get; set; }
}
