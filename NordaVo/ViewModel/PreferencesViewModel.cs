/*
 * Loads the user's notification preferences, splits them into summary digest, new business and
 * general lists for the page, and writes them back when the page disappears. Init fills the lists,
 * subscribes to contact updates so they reload, and sets isPageLoaded only after that; the
 * mandatory opt-in check depends on that flag. The loaded categories are cloned into
 * notificationCategoryListTemp, and on save UpdateCINotificationCategory and
 * UpdateNBNotificationCategory rebuild the type 5 and type 1 categories from the edited lists
 * together with that clone. The navigation commands share Navigator.IsBusy, so only one navigation
 * runs at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;

using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class PreferencesViewModel : BaseViewModel
    {
        #region **Fields**

        /// <summary>
        /// Set true only at the end of a successful Init; until then CheckForMandatoryOptIn returns
        /// without acting.
        /// </summary>
        bool isPageLoaded;

        /// <summary>
        /// Chooses which contact, the approved ESI text number or the mobile phone, is sent as the
        /// new business phone on save.
        /// </summary>
        bool isEsiNumber;
        string mobileNumber;
        string esiApprovedNumber;

        /// <summary>
        /// Holds the last loaded preferences. It is passed to the contact information page and is
        /// read for EmailToAgent and UserConfirmed.
        /// </summary>
        NotificationPreferencesDetails preferencesDetails;
        /// <summary>
        /// Clone of the loaded categories, taken before rearranging. The save methods read type 1
        /// and type 5 from it rather than from the bound lists.
        /// </summary>
        List<NotificationCategory> notificationCategoryListTemp;

        const string MANDATORY_OPT_IN_ALERT_TITLE = "New Business Notifications";
        const string MANDATORY_OPT_IN_ALERT_MESSAGE = "Please select at least one method of communication (SMS or Email) for your New Business notifications.";

        #endregion

        #region **Properties**

        bool isBiometricsLoginSwitchCardVisibile;
        public bool IsBiometricsLoginSwitchCardVisibile
        {
            get => isBiometricsLoginSwitchCardVisibile;
            set => SetProperty(ref isBiometricsLoginSwitchCardVisibile, value);
        }

        bool hasSummaryDigestNotifications;
        public bool HasSummaryDigestNotifications
        {
            get => hasSummaryDigestNotifications;
            set => SetProperty(ref hasSummaryDigestNotifications, value);
        }

        List<NotificationItem> summaryDigestNotificationList;
        public List<NotificationItem> SummaryDigestNotificationList
        {
            get => summaryDigestNotificationList;
            set => SetProperty(ref summaryDigestNotificationList, value);
        }

        bool hasNewBusinessNotifications;
        public bool HasNewBusinessNotifications
        {
            get => hasNewBusinessNotifications;
            set => SetProperty(ref hasNewBusinessNotifications, value);
        }

        List<NotificationCategory> newBusinessCategoryList;
        public List<NotificationCategory> NewBusinessCategoryList
        {
            get => newBusinessCategoryList;
            set => SetProperty(ref newBusinessCategoryList, value);
        }

        bool hasBothOwnAndDownlineBusiness;
        public bool HasBothOwnAndDownlineBusiness
        {
            get => hasBothOwnAndDownlineBusiness;
            set => SetProperty(ref hasBothOwnAndDownlineBusiness, value);
        }

        Dictionary<string, List<NotificationCategory>> newBusinessGroupedList;
        public Dictionary<string, List<NotificationCategory>> NewBusinessGroupedList
        {
            get => newBusinessGroupedList;
            set => SetProperty(ref newBusinessGroupedList, value);
        }

        List<NotificationCategory> notificationCategoryList;
        public List<NotificationCategory> NotificationCategoryList
        {
            get => notificationCategoryList;
            set => SetProperty(ref notificationCategoryList, value);
        }

        #endregion

        #region **Base Methods**

        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                PageTitle = "Preferences";
                IsCardsLoading = Animate = true;

                // When the device has no biometric scan, the biometrics card stays hidden and the
                // stored flag is not read.
                if (await AuthenticationHandler.IsBiometricScanAvailableInDevice())
                {
                    IsBiometricsLoginEnabled = AuthenticationHandler.GetBiometricLoginEnabledFlag();
                    IsBiometricsLoginSwitchCardVisibile = true;
                }

                isEsiNumber = AgentHandler.IsESIPhoneNumber();
                // The lists are filled before subscribing, so during the first Init no contact
                // update can start a reload.
                await FillNotificationPreferences();

                // Unsubscribing first keeps a single handler if Init runs again on this instance,
                // so one update causes one reload.
                MessagingCenter.Unsubscribe<ContactInformationViewModel>(this, "UPDATE_CONTACT");
                MessagingCenter.Subscribe<ContactInformationViewModel>(this, "UPDATE_CONTACT", async (sender) =>
                {
                    await FillNotificationPreferences();
                });

                isPageLoaded = true;
            }
            catch (Exception) { }
            finally { IsCardsLoading = Animate = false; }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.PreferencesPage;
            AnalyticsService.LogScreenToGoogleAnalytics("Preferences");
        }

        #endregion

        #region **Commands**

        #region **ContactInfomationCommand**

        ICommand contactInfomationCommand;
        public ICommand ContactInfomationCommand => contactInfomationCommand ??
            (contactInfomationCommand = new Command(async () => await ExecuteContactInfomationCommand()));

        async Task ExecuteContactInfomationCommand()
        {
            // While Navigator.IsBusy is set, a tap is dropped. The finally clears the flag even
            // when navigation throws.
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = IsLoading = true;
            AnalyticsService.LogEventsToGoogleAnalytics("Preference", "ContactInfomationCommand", "Contact Information button tapped");

            try
            {
                await Navigator.NavigateTo(PageName.ContactInformationPage, preferencesDetails);
                UserActivityLogHandler.LogUserActivity((int)UserTasks.TappedContactInformation, "Contact Information");
            }
            catch (Exception) { }
            finally { Navigator.IsBusy = IsLoading = false; }
        }

        #endregion

        #region **ChangePasswordCommand**

        ICommand changePasswordCommand;
        public ICommand ChangePasswordCommand => changePasswordCommand ??
            (changePasswordCommand = new Command(async () => await ExecuteChangePasswordCommand()));

        async Task ExecuteChangePasswordCommand()
        {
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = IsLoading = true;
            AnalyticsService.LogEventsToGoogleAnalytics("Preference", "ChangePasswordCommand", "Change password button tapped");

            try
            {
                await Navigator.NavigateTo(PageName.ChangePasswordPage);
                UserActivityLogHandler.LogUserActivity((int)UserTasks.TappedContactInformation, "Change Password");
            }
            catch (Exception) { }
            finally { Navigator.IsBusy = IsLoading = false; }
        }

        #endregion

        #region **PolicyDeliveryCommand**

        ICommand policyDeliveryCommand;
        public ICommand PolicyDeliveryCommand => policyDeliveryCommand ??
            (policyDeliveryCommand = new Command(async () => await ExecutePolicyDeliveryCommand()));

        async Task ExecutePolicyDeliveryCommand()
        {
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = IsLoading = true;
            AnalyticsService.LogEventsToGoogleAnalytics("Preference", "PolicyDeliveryCommand", "Policy Delivery button tapped");

            try
            {
                await Navigator.NavigateTo(PageName.PolicyDeliveryPage);
                UserActivityLogHandler.LogUserActivity((int)UserTasks.TappedContactInformation, "Policy Delivery");
            }
            catch (Exception) { }
            finally { Navigator.IsBusy = IsLoading = false; }
        }

        #endregion

        #region **ToggleBiometricsSwitchCommand**

        ICommand toggleBiometricsSwitchCommand;
        public ICommand ToggleBiometricsSwitchCommand => toggleBiometricsSwitchCommand ??
            (toggleBiometricsSwitchCommand = new Command(async () => await ExecuteToggleBiometricsSwitchCommand()));

        async Task ExecuteToggleBiometricsSwitchCommand()
        {
            IsLoading = true;

            try
            {
                AnalyticsService.LogEventsToGoogleAnalytics("Preference", "ToggleBiometricsSwitchCommand", "Toggle biometrics button tapped");

                // Turning the switch on goes through CheckDeviceSettingsAndSaveBiometricsLoginFlag
                // with isEnableBiometricsClicked set. When IsBiometricsLoginEnabled is false, the
                // flag is saved as false directly.
                if (IsBiometricsLoginEnabled)
                {
                    isEnableBiometricsClicked = true;
                    await CheckDeviceSettingsAndSaveBiometricsLoginFlag();
                }
                else
                {
                    AuthenticationHandler.SaveBiometricLoginEnabledFlag(false);
                }
            }
            catch (Exception) { }
            finally { IsLoading = false; }
        }

        #endregion

        #endregion

        #region **Methods**

        async Task FillNotificationPreferences()
        {
            ServiceResponse<NotificationPreferencesDetails> notificationPreferencesResult = await PreferenceHandler.GetNotificationPreferences();
            // On a failed call, or a null or empty category list, the method returns and leaves
            // the bound lists and flags as they were.
            if (!HandleServiceCallErrors(notificationPreferencesResult))
                return;

            preferencesDetails = notificationPreferencesResult.Result;

            if (preferencesDetails.NotificationPreferences == null)
                return;

            List<NotificationCategory> notificationCategory = preferencesDetails.NotificationPreferences.CategoryList;

            if (!notificationCategory.HasValidItem())
                return;

            // The clone keeps the server's layout for saving. For display, each category goes into
            // notificationCategories through RearrangeNotificationCategories.
            notificationCategoryListTemp = notificationCategory.Clone();
            List<NotificationCategory> notificationCategories = new List<NotificationCategory>();

            foreach (NotificationCategory item in notificationCategory)
                PreferenceHandler.RearrangeNotificationCategories(notificationCategories, item);

            // Categories whose type id is in DIGEST_ID_LIST feed the summary digest card. The card
            // shows only if GetSummaryDigestNotifications yields items.
            IEnumerable<NotificationCategory> summaryDigest = notificationCategories.Where(item => Constants.NotificationSettings.DIGEST_ID_LIST.Contains(item.NotificationTypeId));
            if (summaryDigest.HasValidItem())
            {
                SummaryDigestNotificationList = PreferenceHandler.GetSummaryDigestNotifications(summaryDigest.ToList());
                HasSummaryDigestNotifications = SummaryDigestNotificationList.HasValidItem();
            }

            // New Business Notification - 1
            IEnumerable<NotificationCategory> newBusinessNotifications = notificationCategories.Where(item => item.NotificationTypeId == 1);
            if (newBusinessNotifications.HasValidItem())
            {
                HasNewBusinessNotifications = true;
                IEnumerable<NotificationCategory> downlineBusinessNotifications = notificationCategories.Where(item => item.NotificationTypeId == -2);
                // Type -2 holds downline new business. When it is present, both groups go into
                // NewBusinessGroupedList under "My Business" and "My Downline", the keys
                // UpdateNBNotificationCategory reads back, and the first category of each group
                // hides its separator.
                if (downlineBusinessNotifications.HasValidItem())
                {
                    newBusinessNotifications.FirstOrDefault().IsSeparatorHidden = downlineBusinessNotifications.FirstOrDefault().IsSeparatorHidden = true;
                    NewBusinessGroupedList = new Dictionary<string, List<NotificationCategory>>
                    {
                        { "My Business", newBusinessNotifications.ToList() },
                        { "My Downline", downlineBusinessNotifications.ToList() }
                    };
                    HasBothOwnAndDownlineBusiness = true;
                }
                else
                {
                    NewBusinessCategoryList = newBusinessNotifications.ToList();
                }
            }

            // Every category outside CI_NB_ID_LIST appears in the general list and is later saved
            // as part of it.
            IEnumerable<NotificationCategory> notifications = notificationCategories.Where(item => 
                                                              !Constants.NotificationSettings.CI_NB_ID_LIST.Contains(item.NotificationTypeId));
            if (notifications.HasValidItem())
            {
                NotificationCategoryList = notifications.ToList();
            }
        }

        /// <summary>
        /// Called when an opt-in changes. It acts only after page load, for agent web roles, when
        /// EmailToAgent is false, for category 1, for a subtype in NB_OWN_LIFE_SUB_ID_LIST, and
        /// when no visible channel remains selected. It then shows an alert and reselects the
        /// channel just cleared. Example: SMS is already off, the user clears email and
        /// isEmailOption is true, so the alert shows and IsEmailSelected is set back to true.
        /// </summary>
        public void CheckForMandatoryOptIn(NotificationItem notification, int categoryId, bool isEmailOption)
        {
            if (!isPageLoaded)
                return;

            if (!Constants.PartyRole.AGENT_ROLES.Contains(BusinessFacade.Instance.AgentProfile.WebRole))
                return;

            if (preferencesDetails.EmailToAgent)
                return;

            if (categoryId != 1)
                return;

            if (!Constants.NotificationSettings.NB_OWN_LIFE_SUB_ID_LIST.Contains(notification.NotificationSubTypeId))
                return;

            if (!IsOptingOutOfBothEmailAndSMS(notification))
                return;

            DisplayAlertPopup(MANDATORY_OPT_IN_ALERT_TITLE, MANDATORY_OPT_IN_ALERT_MESSAGE);

            if (isEmailOption)
            {
                notification.Optin.IsEmailSelected = true;
            }
            else
            {
                notification.Optin.IsSMSSelected = true;
            }
        }

        /// <summary>
        /// Only shown channels count. With both shown, the result is true when neither is selected;
        /// with one shown, true when that one is unselected; with none shown, false. Example:
        /// ShowSMS false, ShowEmail true and IsEmailSelected false give true.
        /// </summary>
        bool IsOptingOutOfBothEmailAndSMS(NotificationItem notification)
        {
            if (notification.Optin.ShowSMS && notification.Optin.ShowEmail)
            {
                return (!notification.Optin.IsSMSSelected && !notification.Optin.IsEmailSelected);
            }
            else if (notification.Optin.ShowSMS)
            {
                return !notification.Optin.IsSMSSelected;
            }
            else if (notification.Optin.ShowEmail)
            {
                return !notification.Optin.IsEmailSelected;
            }

            return false;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            UpdateNotificationPreferences();
        }

        void UpdateNotificationPreferences()
        {
            mobileNumber = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "MobilePhone");
            esiApprovedNumber = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, "ApprovedESITextNumber");
            // The phone comes from the agent profile's contacts, chosen by isEsiNumber and passed
            // through TrimSpecialCharacters. If the result is blank, nothing is saved at all.
            string newBusinessPhone = (isEsiNumber ? esiApprovedNumber : mobileNumber).TrimSpecialCharacters();
            if (string.IsNullOrWhiteSpace(newBusinessPhone))
                return;

            List<NotificationCategory> updatedCategoriesList = new List<NotificationCategory>();

            // The saved list holds the general categories, then the type 5 category if one exists,
            // then the rebuilt type 1 category, which is never null.
            if (NotificationCategoryList.HasValidItem())
                updatedCategoriesList.AddRange(NotificationCategoryList);

            NotificationCategory summaryDigestCategory = UpdateCINotificationCategory();
            if (summaryDigestCategory != null)
                updatedCategoriesList.Add(summaryDigestCategory);

            NotificationCategory newBusinessCategory = UpdateNBNotificationCategory();
            if (newBusinessCategory != null)
                updatedCategoriesList.Add(newBusinessCategory);

            PreferenceHandler.UpdateNotificationPreferences(updatedCategoriesList, newBusinessPhone, preferencesDetails.UserConfirmed);

            UserActivityLogHandler.LogUserActivity((int)UserTasks.TappedUpdateNotificationPreference);
        }

        NotificationCategory UpdateCINotificationCategory()
        {
            // Taken from notificationCategoryListTemp; it is null when there is no type 5, and
            // UpdateNotificationPreferences then skips it. Without digest notifications it is
            // returned unmodified.
            NotificationCategory ClientInsightCategory = notificationCategoryListTemp.FirstOrDefault(item => item.NotificationTypeId == 5);
            if (!HasSummaryDigestNotifications)
                return ClientInsightCategory;

            // Subtype 3 is the new business digest, which UpdateNBNotificationCategory saves, so
            // the first other item carries this category's choices.
            NotificationItem summaryDigest = SummaryDigestNotificationList.FirstOrDefault(item => item.NotificationSubTypeId != 3);
            if (summaryDigest == null)
                return ClientInsightCategory;

            NotificationOption dailyOption = new NotificationOption();
            NotificationOption weeklyOption = new NotificationOption();
            NotificationOption monthlyOption = new NotificationOption();
            NotificationOption monthlyDigestOption = new NotificationOption();

            // Fresh options replace all four subtypes. Example: IsDaily true with email on and SMS
            // off gives subtype 28 email on and subtype 30 SMS off, while 29 and 31 get new
            // options with nothing copied. When IsDaily is false, 29 and 31 are filled instead.
            if (summaryDigest.Optin.IsDaily)
            {
                dailyOption.IsEmailSelected = summaryDigest.Optin.IsEmailSelected;
                weeklyOption.IsSMSSelected = summaryDigest.Optin.IsSMSSelected;
            }
            else
            {
                monthlyOption.IsEmailSelected = summaryDigest.Optin.IsEmailSelected;
                monthlyDigestOption.IsSMSSelected = summaryDigest.Optin.IsSMSSelected;
            }

            ClientInsightCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 28).Optin = dailyOption;
            ClientInsightCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 30).Optin = weeklyOption;
            ClientInsightCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 29).Optin = monthlyOption;
            ClientInsightCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 31).Optin = monthlyDigestOption;

            return ClientInsightCategory;
        }

        NotificationCategory UpdateNBNotificationCategory()
        {
            // Always returned, so a type 1 category is saved even when the page showed no new
            // business notifications.
            NotificationCategory newBusinessCategory = new NotificationCategory
            {
                NotificationTypeId = 1,
                CategoryTitle = "New Business",
                NotificationList = new List<NotificationItem>()
            };

            NotificationCategory NBCategory = notificationCategoryListTemp.FirstOrDefault(item => item.NotificationTypeId == 1);

            if (HasNewBusinessNotifications)
            {
                if (HasBothOwnAndDownlineBusiness)
                {
                    // In the grouped case, the items of the "My Business" categories and then
                    // those of the "My Downline" categories are flattened into the new category in
                    // that order.
                    IEnumerable<NotificationItem> myOwnBusiness = NewBusinessGroupedList["My Business"].SelectMany(item => item.NotificationList);
                    newBusinessCategory.NotificationList.AddRange(myOwnBusiness);

                    IEnumerable<NotificationItem> myDownlineBusiness = NewBusinessGroupedList["My Downline"].SelectMany(item => item.NotificationList);
                    newBusinessCategory.NotificationList.AddRange(myDownlineBusiness);
                }
                else
                {
                    IEnumerable<NotificationItem> myBusiness = NewBusinessCategoryList.SelectMany(item => item.NotificationList);
                    newBusinessCategory.NotificationList.AddRange(myBusiness);

                    // In the ungrouped case, downline subtypes in NB_DOWNLINE_SUB_ID_LIST are
                    // carried over from the loaded type 1 category, so they are saved along with
                    // the displayed items.
                    IEnumerable<NotificationItem> myOwnDownline = NBCategory.NotificationList.Where(item => Constants.NotificationSettings.NB_DOWNLINE_SUB_ID_LIST.Contains(item.NotificationSubTypeId));
                    if (myOwnDownline.HasValidItem())
                    {
                        newBusinessCategory.NotificationList.AddRange(myOwnDownline);
                    }
                }
            }

            // The subtype 3 item comes from the edited digest list when digest notifications are
            // shown, and otherwise from the loaded type 1 category. If neither has one, nothing is
            // appended.
            NotificationItem newBusinessSummaryDigest = (HasSummaryDigestNotifications ? SummaryDigestNotificationList : NBCategory?.NotificationList)?.FirstOrDefault(p => p.NotificationSubTypeId == 3);

            if (newBusinessSummaryDigest != null)
                newBusinessCategory.NotificationList.Add(newBusinessSummaryDigest);

            return newBusinessCategory;
        }

        #endregion
    }
}
