/*
 * A paged commission-statement query by global IDs and companies over a start and end date held as
 * strings. The reply is a record count plus statement rows whose payment amount and date stay as
 * text.
 */
namespace NordaVo.Models;

public class CommissionStatementRequest
{
    public List<string> GlobalIdList { get; set; }

    public List<string> CompanyList { get; set; }

    public string StartDate { get; set; }

    public string EndDate { get; set; }

    public int PageIndex { get; set; }
}

public class CommissionStatementResponse
{
    public int CountOfRecords { get; set; }
    public List<CommissionStatementItem> CommissionStatements { get; set; }
}

public class CommissionStatementItem
{
    public string CompanyName { get; set; }

    public string PayeeName { get; set; }

    public string PaymentAmount { get; set; }

    public string PaymentDate { get; set; }

    public string GlobalID { get; set; }

    public string AgentNumber { get; set; }
}
