/*
 * Loads the agent's inbox messages from the new-business service and prepares each one for
 * display: a colour, a trimmed body, an extra-message count, a relative time and a title-cased
 * insured name. It also marks messages as read, either on the server or, for the demo login, in
 * lists kept on BusinessFacade.Instance. For the demo login, the first successful load is cached
 * in InboxMessageListForDemoUser and IsInboxLoadedForDemoUser is set, so later loads return that
 * cache. For the demo login, marking read edits that cache plus NBMessageListForDemoUser and
 * NBUnreadMessagePolicyCount instead of calling the service. Once a mark-read request passes its
 * empty-list check, both paths broadcast an UNREAD_MESSAGE change and update the platform badge
 * number.
 */
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Graphics;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.Business
{
    public class InboxManager : BaseManager, IInboxManager
    {
        /// <summary>
        /// Returns one page of inbox messages, asking for 20 items at offset pageIndex. A failed
        /// call, a null result or a list with no valid item all yield the generic error response,
        /// so an empty page comes back as an error rather than as an empty success.
        /// </summary>
        public async Task<ServiceResponse<InboxMessagesResponse>> GetInboxMessages(int pageIndex)
        {
            var errorResponse = new ServiceResponse<InboxMessagesResponse>() { ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time." };

            try
            {
                // If user is the demo user, inbox message list is taken from local memory.
                if (BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO" && BusinessFacade.Instance.IsInboxLoadedForDemoUser)
                {
                    // The cache is returned as the same list instance held on BusinessFacade, so
                    // removals made later by UpdateNBMessagesForDemoUser show up here without a
                    // reload.
                    return new ServiceResponse<InboxMessagesResponse>() { IsSuccess = true, Result = new InboxMessagesResponse() { Messages = BusinessFacade.Instance.InboxMessageListForDemoUser } };
                }

                // Any cached demo list is dropped before a fresh fetch; it is refilled below only
                // for the demo login and only after a successful response.
                BusinessFacade.Instance.InboxMessageListForDemoUser = [];

                // The URL info carries the encrypted logged-in and downline IDs, while the request
                // body uses CurrentAgentUserId.
                var serviceUrlInfo = new ServiceUrlInfo()
                {
                    Operation = ServiceType.InboxMessages,
                    RequestType = WebServiceRequestType.POST,
                    UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                    WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
                };

                // OffSet receives pageIndex unchanged, and Count fixes the page size at 20.
                var request = new InboxMessagesRequest()
                {
                    UserId = BusinessFacade.Instance.CurrentAgentUserId,
                    OffSet = pageIndex,
                    Count = 20
                };

                var response = await InvokeWebService<InboxMessagesResponse>(serviceUrlInfo, "app-agent-newbusiness/v1/getlatestunreadmessages", request);

                if (!response.IsSuccess || response.Result == null || !response.Result.Messages.HasValidItem())
                {
                    return errorResponse;
                }

                // Update message item based on requirement.
                response.Result.Messages.ForEach(item => UpdateMessageItem(item));

                // If the user is the demo user then filter the messages to be displayed, based on the Policy number.
                if (BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO")
                {
                    // Filtering runs before caching, so the cached demo list leaves out policies
                    // that still have unread new-business messages in NBMessageListForDemoUser.
                    FilterInboxMessagesForDemoUser(response.Result.Messages);
                    BusinessFacade.Instance.InboxMessageListForDemoUser = response.Result.Messages;
                    // With this flag set, later demo loads skip the service and return the cached
                    // list.
                    BusinessFacade.Instance.IsInboxLoadedForDemoUser = true;
                }

                return response;
            }
            catch (Exception ex)
            {
                // Exceptions, including a null LoggedInAgentUserId reaching ToUpper, are logged
                // and reported with the same generic message.
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Marks messages read and returns true on success. With clearAll false and no valid ID,
        /// nothing is sent and true is returned. The demo login updates local lists only; otherwise
        /// the result is the service's boolean. The badge is refreshed after the service call
        /// whatever it returns, and exceptions are not caught here.
        /// </summary>
        public async Task<bool> UpdateInboxMessagesAsRead(string policyNumber, List<string> messageIdList, bool clearAll = false)
        {
            if (!clearAll && !messageIdList.HasValidItem())
                return true;

            if (BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO")
            {
                UpdateNBMessagesForDemoUser(clearAll, policyNumber);
                UpdateNBUnreadMessageCount(messageIdList, clearAll);
                return true;
            }

            var serviceUrlInfo = new ServiceUrlInfo()
            {
                Operation = ServiceType.MarkMessageAsRead,
                RequestType = WebServiceRequestType.POST,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
            };

            var request = new InboxStatusUpdateRequest()
            {
                UserId = BusinessFacade.Instance.LoggedInAgentUserId,
                PolicyNumber = policyNumber,
                MessageIds = messageIdList,
                IsClearAll = clearAll ? true : false
            };

            var response = await InvokeWebService<bool>(serviceUrlInfo, "app-agent-newbusiness/v1/updateinboxnotifications", request);
            UpdateNBUnreadMessageCount(messageIdList, clearAll);
            return response.Result;
        }

        /// <summary>
        /// Prepares a message for display in place; a null TransactionType or CreatedDate problem
        /// throws, and GetInboxMessages turns that into its error response.
        /// </summary>
        private void UpdateMessageItem(InboxMessage item)
        {
            // A transaction type containing "update" in any letter case is shown green; every
            // other type is shown blue.
            item.IdentifierColor = Color.FromArgb(item.TransactionType.ToLower().Contains("update") ? "#3D9B35" : "#007FAC"); // rgba(61, 155, 53, 1) - Green, rgba(0, 127, 172, 1) - Blue
            // Null or blank bodies become an empty string; other bodies lose their leading and
            // trailing whitespace and line breaks.
            item.MessageBody = string.IsNullOrWhiteSpace(item.MessageBody) ? "" : item.MessageBody.Trim().Trim('\r').Trim('\n').Trim();

            // Update message count against the message.
            var messageCount = item.ActionRequiredCount + item.CaseUpdateCount - 1;
            // One is subtracted from the combined count: ActionRequiredCount 2 and CaseUpdateCount
            // 1 give 2 and the text "+2 Messages". A total of 1 or 0 leaves MessageCountText and
            // HasMoreMessages untouched.
            if (messageCount > 0)
            {
                var pluralText = messageCount > 1 ? "Messages" : "Message";
                item.MessageCountText = $"+{messageCount} {pluralText}";
                item.HasMoreMessages = true;
            }

            // Update the time text of the message.
            var dateTime = item.CreatedDate.ToDate();
            // Today's messages show a 12-hour time such as 03:45 PM, the previous calendar day
            // shows Yesterday, and any other day, including future ones, shows MM/dd/yyyy.
            if (dateTime.Date == DateTime.Today.Date)
                item.MessageTime = dateTime.ToDateString("hh:mm tt", false);
            else if (dateTime.Date == DateTime.Today.Date.AddDays(-1))
                item.MessageTime = "Yesterday";
            else
                item.MessageTime = dateTime.ToDateString("MM/dd/yyyy", false);

            if (item.PolicyDetails != null)
            {
                // The last-update stamp puts the AM/PM marker directly after the minutes, with no
                // space.
                item.PolicyDetails.InsuredFullName = item.PolicyDetails.InsuredFullName.ToTitleCase();
                item.PolicyDetails.LastUpdatedDateFormatted = item.PolicyDetails.LastUpdatedDate.ToDate().ToDateString("MM/dd/yyyy hh:mmtt", false);
            }
        }

        private void UpdateNBUnreadMessageCount(List<string> messageIdList, bool clearAll)
        {
            // Subscribers listening for UNREAD_MESSAGE are told to refresh before the badge number
            // changes.
            WeakReferenceMessenger.Default.Send(new StringValueChangedMessage("UNREAD_MESSAGE", "change"));

            // Clear-all sends 0 to the badge; otherwise the number of IDs passed is sent, so three
            // IDs give 3.
            var messageCount = clearAll ? 0 : messageIdList.Count;
            PlatformHelper.UpdateNotificationBadgeNumber(messageCount, clearAll);
        }

        /// <summary>
        /// Removes in place every inbox entry whose policy has at least one new message or new
        /// reply in NBMessageListForDemoUser. Policy numbers are collected first and removed
        /// afterwards, so the list is not changed while ForEach walks it.
        /// </summary>
        private void FilterInboxMessagesForDemoUser(List<InboxMessage> inboxMessages)
        {
            if (!BusinessFacade.Instance.NBMessageListForDemoUser.HasValidItem())
                return;

            // Store policy numbers in a list to be removed.
            var itemsToBeRemoved = new List<string>();
            inboxMessages.ForEach(item =>
            {
                if (BusinessFacade.Instance.NBMessageListForDemoUser.ContainsKey(item.PolicyNumber) && BusinessFacade.Instance.NBMessageListForDemoUser[item.PolicyNumber].Any(m => m.IsNewMessage || (m.MessageReplyList.HasValidItem() && m.MessageReplyList.Any(r => r.IsNewMessage))))
                    itemsToBeRemoved.Add(item.PolicyNumber);
            });

            // Remove selected policy numbers from the inbox messages list
            itemsToBeRemoved.ForEach(item =>
            {
                // A policy that appeared in several entries is queued more than once; the later
                // RemoveAll calls find nothing left to remove.
                inboxMessages.RemoveAll(m => m.PolicyNumber == item);
            });
        }

        /// <summary>
        /// Mirrors the server's mark-read for the demo login. Clear-all empties the cached inbox,
        /// marks every stored message and reply read, and sets the unread policy count to 0.
        /// Otherwise, only the entries for policyNumber are removed and marked read, and the count
        /// is lowered by one, so 3 becomes 2.
        /// </summary>
        private void UpdateNBMessagesForDemoUser(bool clearAll, string policyNumber)
        {
            // If user has selected clear-all, clear all read or unread messages from the lists.
            if (clearAll)
            {
                BusinessFacade.Instance.InboxMessageListForDemoUser = [];

                if (BusinessFacade.Instance.NBMessageListForDemoUser.HasValidItem())
                {
                    BusinessFacade.Instance.NBMessageListForDemoUser.Values.ToList().ForEach(list =>
                    {
                        list.ForEach(item =>
                        {
                            item.IsNewMessage = false;

                            if (item.MessageReplyList.HasValidItem())
                            {
                                item.MessageReplyList.ForEach(reply =>
                                {
                                    reply.IsNewMessage = false;
                                });
                            }
                        });
                    });
                }

                // Clear-all returns here so that the single-policy steps and the decrement below
                // do not run.
                BusinessFacade.Instance.NBUnreadMessagePolicyCount = 0;
                return;
            }

            // remove policy number from the inbox messages list.
            if (BusinessFacade.Instance.InboxMessageListForDemoUser.HasValidItem())
                BusinessFacade.Instance.InboxMessageListForDemoUser.RemoveAll(item => item.PolicyNumber == policyNumber);

            // Convert each read and unread message into read message, for the selected policy number.
            if (BusinessFacade.Instance.NBMessageListForDemoUser.HasValidItem() && BusinessFacade.Instance.NBMessageListForDemoUser.ContainsKey(policyNumber))
            {
                BusinessFacade.Instance.NBMessageListForDemoUser[policyNumber].ForEach(item =>
                {
                    item.IsNewMessage = false;

                    if (item.MessageReplyList.HasValidItem())
                    {
                        item.MessageReplyList.ForEach(reply =>
                        {
                            reply.IsNewMessage = false;
                        });
                    }
                });
            }

            // Decrement message policy count
            BusinessFacade.Instance.NBUnreadMessagePolicyCount -= 1;
        }
    }
}
