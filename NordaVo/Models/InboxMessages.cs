/*
 * Inbox paging and status models. A request asks for Count messages starting at OffSet for a user,
 * and the response carries messages plus two unread totals. A status-update request lists message
 * IDs for one policy, along with an IsClearAll flag.
 */
namespace NordaVo.Models;
public class InboxMessagesRequest
{
    public string UserId { get; set; }

    public int OffSet { get; set; }

    public int Count { get; set; }
}

public class InboxMessagesResponse
{
    public List<InboxMessage> Messages { get; set; }

    public int TotalUnreadCount { get; set; }

    public int TotalUnreadMessages { get; set; }
}

public class InboxMessage
{
    public string PolicyNumber { get; set; }

    public string MessageId { get; set; }

    /// <summary>
    /// Holds a list of IDs alongside the single MessageId on the same message.
    /// </summary>
    public List<string> MessageIds { get; set; }
    public string MessageSubject { get; set; }

    public string MessageBody { get; set; }

    public string CreatedDate { get; set; }

    public string UpdatedDate { get; set; }

    public string Createdby { get; set; }

    public string Updatedby { get; set; }

    public string SenderName { get; set; }

    public string OwnerName { get; set; }

    public string TransactionType { get; set; }

    public string BusinessArea { get; set; }

    public string LineOfBusiness { get; set; }

    public int CaseUpdateCount { get; set; }

    public int ActionRequiredCount { get; set; }

    /// <summary>
    /// Nests a full policy summary object inside each message.
    /// </summary>
    public NBPolicySummary PolicyDetails { get; set; }

    /// <summary>
    /// Uses the MAUI graphics Color type, so this model depends on Microsoft.Maui.Graphics rather
    /// than being plain data.
    /// </summary>
    public Microsoft.Maui.Graphics.Color IdentifierColor { get; set; }

    public string MessageTime { get; set; }

    public string MessageCountText { get; set; }

    public bool HasMoreMessages { get; set; }

}

public class InboxStatusUpdateRequest
{
    public string UserId { get; set; }

    public string PolicyNumber { get; set; }

    public List<string> MessageIds { get; set; }

    public bool IsClearAll { get; set; }

}
