using NordaVo.Utility;
using NordaVo.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    /// <summary>
    /// Defines the InboxMessagesViewModel class.
    /// </summary>
    public class InboxMessagesViewModel : BaseViewModel
    {
        #region Fileds

        /// <summary>
        /// The inboxRecordCount variable.
        /// </summary>
        private int inboxRecordCount;

        /// <summary>
        /// The inboxMessageCount variable.
        /// </summary>
        private int inboxMessageCount;

        /// <summary>
        /// The inboxMessageList variable.
        /// </summary>
        private ObservableCollection<InboxMessage> inboxMessageList;

        /// <summary>
        /// The hasInboxMessages variable.
        /// </summary>
        private bool hasInboxMessages;

        /// <summary>
        /// The rightNavigationCommand variable.
        /// </summary>
        private ICommand rightNavigationCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets inbox message list source.
        /// </summary>
        public ObservableCollection<InboxMessage> InboxMessageList
        {
            get { return inboxMessageList; }
            set { SetProperty(ref inboxMessageList, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether there are messages in inbox.
        /// </summary>
        public bool HasInboxMessages
        {
            get { return hasInboxMessages; }
            set { SetProperty(ref hasInboxMessages, value); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method to be called to initialize the current instance and set the necessary field values
        /// </summary>
        /// <param name="args">The arguments which needs to be passed.</param>
        public async override void Init(params object[] args)
        {
            base.Init(args);

            HasBackNavigation = HasRightNavigationButton = true;
            RightNavigationButtonText = "Mark All as Read";

            PageTitle = "Messages";

            //Fill inbox messages
            await FillInboxMessages();

            //Subscribe to unread message count update
            MessagingCenter.Unsubscribe<NewBusinessPolicyDetailsViewModel>(this, "UNREAD_MESSAGE");
            // Unsubscribing first keeps repeated Init calls from stacking handlers, which would
            // otherwise refill the list once per handler.
            MessagingCenter.Subscribe<NewBusinessPolicyDetailsViewModel>(this, "UNREAD_MESSAGE", async (sender) =>
            {
                await FillInboxMessages();
            });
        }

        /// <summary>
        /// Method to be called when the page is about to appear.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();

            Navigator.CurrentPage = PageName.InboxMessagesView;
            AnalyticsService.LogScreenToGoogleAnalytics("Messages");
            UserActivityLogHandler.LogUserActivity(Constants.UserActivity.VIEW_MESSAGES);
        }

        /// <summary>
        /// Method to fetch first record set and populate the inbox messages list.
        /// </summary>
        private async Task FillInboxMessages()
        {
            // This flag also blocks paging and mark-all until the refill finishes.
            IsCardsLoading = true;
            try
            {
                //Source
                var incomingMessages = await FetchInboxMessages();

                // The whole collection is replaced, which drops any pages loaded earlier.
                InboxMessageList = new ObservableCollection<InboxMessage>(incomingMessages);
                HasInboxMessages = (InboxMessageList.HasValidItem()) ? true : false;

                TitleCount = GetTitleCount();
            }
            catch (Exception)
            {
            }
            finally
            {
                IsCardsLoading = false;
            }
        }

        /// <summary>
        /// Method to fetch next record set and add to list
        /// </summary>
        public async Task FillNextInboxRecordSet()
        {
            // Loads nothing while the list is empty, once every record the service counted is
            // shown, or while a full refill or another page load is running. This stops duplicate
            // page requests when the list scrolls to its end repeatedly.
            if (!InboxMessageList.HasValidItem() || InboxMessageList.Count >= inboxRecordCount || IsCardsLoading || IsLoading) return;
            IsLoading = true;
            try
            {
                var currentRecordSet = InboxMessageList.ToList();
                // Pages are zero-based here and hold 20 messages each, so 40 loaded messages ask
                // for page 2. Messages marked read leave the count off a multiple of 20, and the
                // division then requests a page already shown; only the policies not listed yet
                // are added.
                var nextPageNumber = currentRecordSet.Count / 20;

                //Source
                var incomingMessages = await FetchInboxMessages(nextPageNumber);
                if (incomingMessages.HasValidItem(true)) currentRecordSet.AddRange(incomingMessages.ExceptBy(currentRecordSet.Select(item => item.PolicyNumber), item => item.PolicyNumber).ToList());

                InboxMessageList = new ObservableCollection<InboxMessage>(currentRecordSet);

                //Delay to give binding context cell time to update properly (else irrelevant oscillations occur after few refreshes)
                await Task.Delay(500);
            }
            catch (Exception)
            {
            }
            finally
            {
                IsLoading = false;
            }
        }

        /// <summary>
        /// Method to fetch inbox messages from service for given page number
        /// </summary>
        /// <param name="pageIndex">Service callback page number</param>
        private async Task<List<InboxMessage>> FetchInboxMessages(int pageIndex = 0)
        {
            var messagesResponse = await InboxHandler.GetInboxMessages(pageIndex);
            //Handle Error
            if (!HandleServiceCallErrors(messagesResponse))
                return new List<InboxMessage>(); // No point of initializing other details

            // An empty or missing result returns early and leaves both counts at their previous
            // values.
            if (messagesResponse.Result == null || !messagesResponse.Result.Messages.HasValidItem())
                return new List<InboxMessage>();

            // For the demo agent the total is taken from the size of the returned page, so paging
            // stops after the first page. Otherwise the service's unread total drives paging.
            inboxRecordCount = BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO" ? messagesResponse.Result.Messages.Count : messagesResponse.Result.TotalUnreadCount;
            // This count feeds the title badge. It can differ from the record count because one
            // inbox entry can carry several message ids.
            inboxMessageCount = BusinessFacade.Instance.LoggedInAgentUserId.ToUpper() == "AGENTDEMO" ? messagesResponse.Result.Messages.Count : messagesResponse.Result.TotalUnreadMessages;
            return messagesResponse.Result.Messages;
        }

        /// <summary>
        /// Method to navigate to the new business policy details page.
        /// </summary>
        /// <returns></returns>
        public async Task NavigateToNBMessages(NBPolicySummary policyDetails)
        {
            IsLoading = true;
            //Navigate to NBPolicyDetails page.
            if (policyDetails != null)
            {
                UserActivityLogHandler.LogUserActivity(Constants.UserActivity.INBOX_MESSAGE_SELECTED, policyDetails.PolicyNumber);
                await Navigator.NavigateTo(PageName.NBPolicyDetailsView, new List<object> { policyDetails, string.Empty });
            }
            IsLoading = false;
        }
        /// <summary>
        /// Method to mark the given message status as "Read".
        /// </summary>
        /// <param name="message">Message object</param>
        /// <returns></returns>
        public void MarkMessageAsRead(InboxMessage message)
        {
            var currentMessageList = InboxMessageList.ToList();
            // The list is rebuilt instead of removing the item in place, which matches how every
            // other update replaces the whole collection.
            currentMessageList.Remove(message);
            InboxMessageList = new ObservableCollection<InboxMessage>(currentMessageList);
            HasInboxMessages = (InboxMessageList.HasValidItem()) ? true : false;
            // Decrementing the total keeps the paging guard consistent after a local removal.
            // Otherwise the list would stop one page short of the server's total.
            inboxRecordCount--;

            //Decrement count based on number of read messages in current message
            inboxMessageCount -= message.MessageIds.Count;

            TitleCount = GetTitleCount();

            //User activity log
            UserActivityLogHandler.LogUserActivity(Constants.UserActivity.INBOX_MESSAGE_READ, message.PolicyNumber);
            // This is not awaited, so the item leaves the list and the badge updates before the
            // service confirms the change.
            InboxHandler.UpdateInboxMessagesAsRead(message.PolicyNumber, message.MessageIds, false);
        }

        #region Right Navigation Command

        /// <summary>
        /// Gets the right navigation command.
        /// </summary>
        public ICommand RightNavigationCommand
        {
            get
            {
                if (rightNavigationCommand == null)
                {
                    rightNavigationCommand = new Command(async () =>
                    {
                        await ExecuteRightNavigationCommand();
                    });
                }
                return rightNavigationCommand;
            }
        }

        /// <summary>
        /// Execute Right Navigation Command.
        /// </summary>
        private async Task ExecuteRightNavigationCommand()
        {
            // Ignored while another navigation or the first load is in progress, so a double tap
            // cannot send two mark-all requests.
            if (Navigator.IsBusy || IsCardsLoading) return;
            Navigator.IsBusy = IsLoading = true;
            try
            {
                //Update the read status of all messages
                await InboxHandler.UpdateInboxMessagesAsRead(null, null, true);

                //Clear all messages
                InboxMessageList = new ObservableCollection<InboxMessage>();
                HasInboxMessages = false;
                TitleCount = string.Empty;
            }
            catch (Exception)
            {
            }
            finally
            {
                Navigator.IsBusy = IsLoading = false;
            }
        }
        #endregion

        /// <summary>
        /// Method to construct the value to be displayed as title count based on the current unread message count. 
        /// </summary>
        /// <returns>String indicating the current unread message count or default value based on set range</returns>
        private string GetTitleCount()
        {
            // Zero or negative hides the badge, 1 to 99 shows the number, and anything larger
            // shows "99+". For example, 150 shows "99+".
            return (inboxMessageCount <= 0) ? string.Empty : (inboxMessageCount <= 99) ? inboxMessageCount.ToString() : "99+";
        }

        #endregion
    }
}
