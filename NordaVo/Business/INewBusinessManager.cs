/*
 * Declares the contract for new-business case work: listing, paging, filtering and searching
 * policies, loading a policy's details, case tracker, documents and third-party requirement
 * history, and reading and posting threaded two-way messages. Many calls return results wrapped in
 * ServiceResponse, while others return plain lists, dictionaries, colors or strings. The types
 * link the calls: the NBPolicySummary passed to GetNBPolicyDetails and the details response it
 * yields are both inputs to the posting methods, and the details response also feeds
 * GetNBPolicySummary and GetNewMessageCategoryList. Implementations must also be disposable.
 */
using Microsoft.Maui.Graphics;
using NordaVo.Models;

namespace NordaVo.Business
{
    public interface INewBusinessManager : IBaseManager, IDisposable
    {
        Task<ServiceResponse<int>> GetNBCountWithNewMessages();

        Task<Dictionary<string, object>> GetNBGlobalSearchResults(string searchText);

        /// <summary>
        /// Combines the filter object with a page index, so callers page through results by
        /// changing pageIndex.
        /// </summary>
        Task<ServiceResponse<NBPolicyListResponse>> GetNBPolicyList(NewBusinessFilters filters, int pageIndex);

        Task<ServiceResponse<NBPolicyUnreadStatusResponse>> GetNBPolicyUnreadStatus(List<string> policyNumbers);

        Task<Dictionary<string, List<ItemCell>>> GetNBCategoryFiltersList();

        Task<List<ItemCell>> GetNBSearchResults(string searchText);

        /// <summary>
        /// Synchronous, and builds the summary only from the string key/value pairs passed in.
        /// </summary>
        NBPolicySummary GetNBPolicyInformation(Dictionary<string, string> parameterDict);

        Task<ServiceResponse<NBCaseTrackerResponse>> GetNBCaseTracker(string policyNumber, string systemCode, string statusCode);

        List<Color> GetStatusIndicatorColors(List<NBLorveRousInfo> lorveRousList, List<NBLorveRousInfo> deliveryStatusList);

        Task<ServiceResponse<NBPolicyDetailsResponse>> GetNBPolicyDetails(NBPolicySummary nbPolicySummary);

        Dictionary<string, string> GetNBPolicySummary(NBPolicyDetailsResponse policy);

        Task<List<MessageCategory>> GetNewMessageCategoryList(NBPolicyDetailsResponse nbPolicyDetails);

        Task<ServiceResponse<CorrespondenceDocs>> GetNBPolicyDocuments(string policyNumber, string systemCode);

        Task<List<NBThirdPartyRequirement>> GetNBThirdPartyRequirementHistory(string policyNumber);

        Task<ServiceResponse<PolicyRoleResponse>> RequestPolicyRole(PolicyRoleRequest policyRoleRequest);

        Task<ServiceResponse<PolicyPromiseResponse>> RequestPolicyPromise(PolicyPromiseRequest policyPromiseRequest);

        Task<ServiceResponse<NBUnlockResendResponse>> UnlockOrResendEnvelop(NBUnlockResendRequest nbUnlockResendRequest);

        /// <summary>
        /// When isArchive is omitted it is false.
        /// </summary>
        Task<ServiceResponse<TwoWayMessageListResponse>> GetNBMessages(string policyNumber, bool isArchive = false);

        Task<ServiceResponse<TwoWayMessageListResponse>> GetInforceCaseArchive(string policyNumber, string systemCode);

        /// <summary>
        /// Both flags are optional: isCommunicationAllowed defaults to true and getNewMessageList
        /// to false.
        /// </summary>
        List<MessageDetails> CreateMessageThreadList(List<MessageDetails> messageList, bool isCommunicationAllowed = true, bool getNewMessageList = false);

        /// <summary>
        /// Returns nothing; parent defaults to null and isCommunicationAllowed to true, matching
        /// CreateMessageThreadList's default.
        /// </summary>
        void UpdateNBMessage(MessageDetails message, MessageDetails parent = null, bool isCommunicationAllowed = true);

        List<string> GetUnreadMessageIds(List<MessageDetails> messageList);

        Task GeneratePdfFromImages(List<string> imageList, string documentName);

        Task<ServiceResponse<SendCaseCommunicationResponse>> PostNBMessage(MessageDetails newMessage, MessageDetails latestReply, NBPolicySummary nbPolicyInfo, NBPolicyDetailsResponse nbPolicyDetails);

        /// <summary>
        /// Takes the same inputs as PostNBMessage plus a list of documents to upload and a
        /// requirement string.
        /// </summary>
        Task<ServiceResponse<SendCaseCommunicationResponse>> PostNBMessageWithUpload(MessageDetails newMessage, MessageDetails latestReply, List<DocumentInfo> uploadDocumentList, NBPolicySummary nbPolicyInfo, NBPolicyDetailsResponse nbPolicyDetails, string requirement);

        string GetBase64EncodedString(string text);
    }
}
