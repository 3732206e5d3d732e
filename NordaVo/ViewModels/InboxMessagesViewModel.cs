/*
 * Shows the agent's unread inbox messages, with paging, marking single messages as read and
 * marking all as read. Each item carries a policy number and a list of message IDs.
 * FetchInboxMessages is the only path to the service, and it also refreshes two shared counters:
 * inboxRecordCount limits paging, and inboxMessageCount feeds the title badge through
 * GetTitleCount. FillInboxMessages loads page 0 on Init and again whenever an UNREAD_MESSAGE
 * message arrives. FillNextInboxRecordSet appends later pages without repeating a policy. Every
 * list change builds a new ObservableCollection instead of editing the old one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using NordaVo.Business;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels
{
    public class InboxMessagesViewModel : BaseViewModel
    {
        #region Private Variables
        /// <summary>
        /// Item count at which paging stops. It comes from the service's unread count and drops by
        /// one for each item marked read.
        /// </summary>
        private int inboxRecordCount = 0;
        /// <summary>
        /// Unread message total shown in the title. Marking an item read lowers it by that item's
        /// number of message IDs.
        /// </summary>
        private int inboxMessageCount = 0;
        private ObservableCollection<InboxMessage> inboxMessageList = null!;
        private bool hasInboxMessages;
        private ICommand? rightNavigationCommand;
        #endregion

        #region Public Variables
        public ObservableCollection<InboxMessage> InboxMessageList
        {
            get => inboxMessageList;
            set => SetProperty(ref inboxMessageList, value);
        }

        public bool HasInboxMessages
        {
            get => hasInboxMessages;
            set => SetProperty(ref hasInboxMessages, value);
        }
        #endregion

        #region Commands
        /// <summary>
        /// Created on first use and reused afterwards. It runs mark-all-as-read.
        /// </summary>
        public ICommand RightNavigationCommand => rightNavigationCommand ??= new Command(async () => await ExecuteRightNavigationCommand());
        #endregion
        #region Base Methods
        public override async void Init(params object[] args)
        {
            base.Init(args);

            HasBackNavigation = HasRightNavigationButton = true;
            RightNavigationButtonText = Strings.MARK_ALL_AS_READ;
            PageTitle = Strings.MESSAGES;

            //Fill page data
            await FillInboxMessages();
            // Unregistering first means a repeated Init does not register this recipient twice for
            // the same message type. The handler is added after the first load, so only messages
            // sent from then on cause a reload.
            WeakReferenceMessenger.Default.Unregister<StringValueChangedMessage>(this);
            WeakReferenceMessenger.Default.Register<StringValueChangedMessage>(this, async (r, m) =>
            {
                if (m.Identifier == NotificationString.UNREAD_MESSAGE)
                {
                    await FillInboxMessages();
                }
            });
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            //Set current page for global navigation
            Navigator.CurrentPage = PageName.InboxMessagesPage;

            AnalyticsHelper.LogScreenToGoogleAnalytics("Messages");

            UserActivityLogHandler.LogUserActivity(UserActivityIds.INBOX_MESSAGES_PAGE);
        }
        #endregion

        #region Methods
        private async Task FillInboxMessages()
        {
            IsCardsLoading = true;
            try
            {
                List<InboxMessage> recordSet = await FetchInboxMessages();
                // Replaces the whole list with page 0, dropping any pages appended earlier.
                InboxMessageList = new ObservableCollection<InboxMessage>(recordSet);
                HasInboxMessages = InboxMessageList.HasValidItem();
                TitleCount = GetTitleCount();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsCardsLoading = false;
            }
        }

        public async Task FillNextInboxRecordSet()
        {
            // Returns without fetching when the list has no valid item, already holds
            // inboxRecordCount items or more, or a first load or page load is running.
            if (!InboxMessageList.HasValidItem() || InboxMessageList.Count >= inboxRecordCount
                || IsCardsLoading || IsLoading)
                return;

            IsLoading = true;
            try
            {
                List<InboxMessage> currentRecordSet = [.. InboxMessageList];
                // Integer division treats pages as 20 items. For example, 20 items shown asks for
                // page 1, and 45 items asks for page 2.
                int pageIndex = currentRecordSet.Count / 20;
                List<InboxMessage> recordSet = await FetchInboxMessages(pageIndex);
                // Messages marked read leave the services' list, so the page asked for may repeat
                // messages already shown; only the policies not listed yet are added.
                if (recordSet.HasValidItem(minCount: 1))
                    currentRecordSet.AddRange(recordSet.ExceptBy(currentRecordSet.Select(item => item.PolicyNumber), item => item.PolicyNumber).ToList());

                // ExceptBy yields each new policy number once, so repeats inside the fetched page
                // are dropped as well.
                InboxMessageList = new ObservableCollection<InboxMessage>(currentRecordSet);

                // IsLoading stays true through this delay, so the guard above turns away scroll
                // triggers for another half second.
                await Task.Delay(500); //To avoid multiple calls
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// pageIndex 0 means the first page. A failed call, a null result or an empty message list
        /// all return an empty list, with no error popup.
        /// </summary>
        private async Task<List<InboxMessage>> FetchInboxMessages(int pageIndex = 0)
        {
            ServiceResponse<InboxMessagesResponse> response = await InboxHandler.GetInboxMessages(pageIndex);
            if (!HandleServiceCallErrors(response, showErrorPopup: false) || response.Result is null
                || !response.Result.Messages.HasValidItem())
            {
                // The services answer an empty inbox as an error: with no first page nothing is left unread.
                if (pageIndex == 0)
                {
                    inboxRecordCount = inboxMessageCount = 0;
                }

                return [];
            }

            // When the user ID in upper case is "AGENTDEMO", both counters take this page's
            // message count instead of the service totals.
            inboxRecordCount =  BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO" ? 
                                response.Result.Messages.Count : response.Result.TotalUnreadCount;
            inboxMessageCount = BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO" ?
                                response.Result.Messages.Count : response.Result.TotalUnreadMessages;
            return response.Result.Messages!;
        }
        /// <summary>
        /// A null policyDetails only toggles IsLoading. Otherwise the tap is logged and the
        /// messages page opens with the policy and an empty string.
        /// </summary>
        public async Task NavigateToNBMessages(NBPolicySummary? policyDetails)
        {
            IsLoading = true;
            if(policyDetails is not null)
            {
                UserActivityLogHandler.LogUserActivity(UserActivityIds.INBOX_MESSAGE_ITEM, policyDetails.PolicyNumber);
                await Navigator.NavigateTo(PageName.NBMessagesPage, new List<object> { policyDetails, string.Empty });
            }
            IsLoading = false;
        }
        /// <summary>
        /// Updates the local list and counters without reloading. For example, with 5 unread
        /// messages, marking an item that has 2 message IDs leaves 3, and the title shows "3".
        /// </summary>
        public void MarkMessageAsRead(InboxMessage message)
        {
            //Remove the message from the list
            List<InboxMessage> currentRecordSet = [.. InboxMessageList];
            currentRecordSet.Remove(message);
            InboxMessageList = new ObservableCollection<InboxMessage>(currentRecordSet);
            HasInboxMessages = InboxMessageList.HasValidItem();

            //Deduct from the total counts
            inboxRecordCount--;
            inboxMessageCount -= message.MessageIds.Count;
            TitleCount = GetTitleCount();

            UserActivityLogHandler.LogUserActivity(UserActivityIds.INBOX_MESSAGE_AS_READ, message.PolicyNumber);
            //Mark the message as read
            _ = InboxHandler.UpdateInboxMessagesAsRead(policyNumber: message.PolicyNumber, messageIdList: message.MessageIds);
        }
        private async Task ExecuteRightNavigationCommand()
        {
            // Ignored while another action holds Navigator.IsBusy or the first page is still
            // loading.
            if (Navigator.IsBusy || IsCardsLoading) return;

            Navigator.IsBusy = IsLoading = true;
            try
            {
                // The list and title are cleared only after this call returns. If it throws, they
                // keep their items and the error is logged.
                await InboxHandler.UpdateInboxMessagesAsRead(null, null, clearAll: true);
                InboxMessageList = new ObservableCollection<InboxMessage>();
                HasInboxMessages= false;
                TitleCount = string.Empty;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }
        /// <summary>
        /// Turns inboxMessageCount into title text: 0 or below gives an empty string, 1 to 99 gives
        /// the number, and 100 or more gives "99+", so 150 shows "99+".
        /// </summary>
        private string GetTitleCount()
        {
            if (inboxMessageCount <= 0)
            {
                return string.Empty;
            }

            return inboxMessageCount <= 99
                     ? inboxMessageCount.ToString() : "99+";
          
        }
        #endregion

    }
}
