/*
 * Backs the preferences page. Init loads notification preferences through PreferenceHandler and
 * splits the categories into summary digest items, new business items (one list, or a "My
 * Business"/"My Downline" grouping) and the remaining alert categories, all bound for display. A
 * copy of the loaded categories is kept so that, when the page disappears, the CI and new business
 * categories can be rebuilt from the edited items and saved with the rest. CheckForMandatoryOptIn
 * acts only after Init has finished loading, and an UPDATE_CONTACT message reloads everything. The
 * commands open related pages or switch biometric login.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui.Controls;
using NordaVo.Business;
using NordaVo.Models;
using NordaVo.Utilities;
using static NordaVo.Utilities.Constants;

namespace NordaVo.ViewModels
{
    public class PreferencesViewModel : BaseViewModel
    {
        #region Member Variables...
        /// <summary>
        /// Set only after Init loads preferences without an exception; until then
        /// CheckForMandatoryOptIn returns without checking, so a failed load leaves the opt-in rule
        /// off.
        /// </summary>
        bool isPageLoaded;
        /// <summary>
        /// Last loaded preference details; passed to the contact page and read for EmailToAgent and
        /// UserConfirmed.
        /// </summary>
        NotificationPreferencesDetails preferencesDetails;
        /// <summary>
        /// Categories as loaded, before rearranging; UpdateCINotificationCategory and
        /// UpdateNBNotificationCategory read the type 5 and type 1 categories from it, and null
        /// here means nothing is saved on disappearing.
        /// </summary>
        List<NotificationCategory> notificationCategoryListTemp;

        const string MANDATORY_OPT_IN_ALERT_TITLE = "New Business Notifications";
        const string MANDATORY_OPT_IN_ALERT_MESSAGE = "Please select at least one method of communication (SMS or Email) for your New Business notifications.";
        #endregion

        #region Public Properties...
        /// <summary>
        /// Set true only when the device reports a biometric scan is available; otherwise it stays
        /// false.
        /// </summary>
        public bool IsBiometricsLoginSwitchCardVisibile
        {
            get => isBiometricsLoginSwitchCardVisibile;
            set => SetProperty(ref isBiometricsLoginSwitchCardVisibile, value);
        }
        bool isBiometricsLoginSwitchCardVisibile;

        /// <summary>
        /// True only when the digest categories produced at least one item in
        /// SummaryDigestNotificationList; it decides which source UpdateCINotificationCategory and
        /// UpdateNBNotificationCategory use.
        /// </summary>
        public bool HasSummaryDigestNotifications
        {
            get => hasSummaryDigestNotifications;
            set => SetProperty(ref hasSummaryDigestNotifications, value);
        }
        bool hasSummaryDigestNotifications;

        public List<NotificationItem> SummaryDigestNotificationList
        {
            get => summaryDigestNotificationList;
            set => SetProperty(ref summaryDigestNotificationList, value);
        }
        List<NotificationItem> summaryDigestNotificationList;

        public bool HasNewBusinessNotifications
        {
            get => hasNewBusinessNotifications;
            set => SetProperty(ref hasNewBusinessNotifications, value);
        }
        bool hasNewBusinessNotifications;

        public List<NotificationCategory> NewBusinessCategoryList
        {
            get => newBusinessCategoryList;
            set => SetProperty(ref newBusinessCategoryList, value);
        }
        List<NotificationCategory> newBusinessCategoryList;

        /// <summary>
        /// Chooses the layout: when true the new business items live in NewBusinessGroupedList,
        /// otherwise in NewBusinessCategoryList, and UpdateNBNotificationCategory reads from the
        /// matching one.
        /// </summary>
        public bool HasBothOwnAndDownlineBusiness
        {
            get => hasBothOwnAndDownlineBusiness;
            set => SetProperty(ref hasBothOwnAndDownlineBusiness, value);
        }
        bool hasBothOwnAndDownlineBusiness;

        public Dictionary<string, List<NotificationCategory>> NewBusinessGroupedList
        {
            get => newBusinessGroupedList;
            set => SetProperty(ref newBusinessGroupedList, value);
        }
        Dictionary<string, List<NotificationCategory>> newBusinessGroupedList;

        /// <summary>
        /// Categories whose type is outside CI_NB_ID_LIST; they are sent back as bound, while CI
        /// and new business are rebuilt separately.
        /// </summary>
        public List<NotificationCategory> NotificationCategoryList
        {
            get => notificationCategoryList;
            set => SetProperty(ref notificationCategoryList, value);
        }
        List<NotificationCategory> notificationCategoryList;
        #endregion

        #region Command and Command Methods...
        /// <summary>
        /// async void, so callers cannot await it; every failure is logged in the catch instead of
        /// reaching the caller.
        /// </summary>
        public override async void Init(params object[] args)
        {
            try
            {
                base.Init(args);

                PageTitle = "Preferences";
                // Both flags drive the loading state and are cleared in the finally block, even
                // after an exception.
                IsCardsLoading = Animate = true;

                //Check if biometrics is available in the device
                if (await AuthenticationHandler.IsBiometricScanAvailableInDevice())
                {
                    // The switch starts from the stored flag, so it shows the saved choice rather
                    // than a default.
                    IsBiometricsLoginEnabled = AuthenticationHandler.GetBiometricLoginEnabledFlag();
                    IsBiometricsLoginSwitchCardVisibile = true;
                }

                // This method also needed to update the contact information from different places
                await FillNotificationPreferences();

                //Assigning Weak Reference Message
                WeakReferenceMessenger.Default.Unregister<StringValueChangedMessage>(this);

                // Unregistering first keeps a repeated Init from registering this recipient twice,
                // which WeakReferenceMessenger rejects with an exception.
                WeakReferenceMessenger.Default.Register<StringValueChangedMessage>(this, async (r, m) =>
                {
                    // Only the UPDATE_CONTACT identifier triggers a reload; other string messages
                    // are ignored.
                    if (m.Identifier == "UPDATE_CONTACT")
                    {
                        await FillNotificationPreferences();
                    }
                });

                isPageLoaded = true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            Navigator.CurrentPage = PageName.Preferences;
            AnalyticsHelper.LogScreenToGoogleAnalytics("Preferences");
        }

        /// <summary>
        /// Each navigation command drops a tap while Navigator.IsBusy is set and clears the busy
        /// flags in finally, so a failed navigation does not leave the page locked.
        /// </summary>
        public ICommand ContactInfomationCommand => contactInfomationCommand ??= new Command(async () => await ExecuteContactInfomationCommand());
        ICommand contactInfomationCommand;
        async Task ExecuteContactInfomationCommand()
        {
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = IsLoading = true;
            AnalyticsHelper.LogEventsToGoogleAnalytics("Preference", 
                "ContactInfomationCommand", "Contact Information button tapped");

            try
            {
                // preferencesDetails is whatever the last load produced and can still be null if
                // that load failed before assigning it.
                await Navigator.NavigateTo(PageName.EditContactInformationPage, preferencesDetails);
                
                UserActivityLogHandler.LogUserActivity(UserActivityLogType.NavigateToPage,
                    "Contact Information");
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

        public ICommand ChangePasswordCommand => changePasswordCommand ??= new Command(async () => await ExecuteChangePasswordCommand());
        ICommand changePasswordCommand;
        async Task ExecuteChangePasswordCommand()
        {
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = IsLoading = true;
            AnalyticsHelper.LogEventsToGoogleAnalytics("Preference", 
                "ChangePasswordCommand", "Change password button tapped");

            try
            {
                await Navigator.NavigateTo(PageName.ChangePasswordPage);

                UserActivityLogHandler.LogUserActivity(UserActivityLogType.NavigateToPage,
                    "Change Password");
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

        public ICommand PolicyDeliveryCommand => policyDeliveryCommand ??= new Command(async () => await ExecutePolicyDeliveryCommand());
        ICommand policyDeliveryCommand;
        async Task ExecutePolicyDeliveryCommand()
        {
            if (Navigator.IsBusy)
                return;

            Navigator.IsBusy = IsLoading = true;
            AnalyticsHelper.LogEventsToGoogleAnalytics("Preference", 
                "PolicyDeliveryCommand", "Policy Delivery button tapped");

            try
            {
                await Navigator.NavigateTo(PageName.PolicyDeliveryPage);

                UserActivityLogHandler.LogUserActivity(UserActivityLogType.NavigateToPage,
                    "Policy Delivery");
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

        public ICommand ToggleBiometricsSwitchCommand => toggleBiometricsSwitchCommand ??= new Command(async () => await ExecuteToggleBiometricsSwitchCommand());
        ICommand toggleBiometricsSwitchCommand;
        /// <summary>
        /// Runs after the bound switch has already changed IsBiometricsLoginEnabled, so true means
        /// the user is turning biometrics on. Unlike the navigation commands it does not check
        /// Navigator.IsBusy.
        /// </summary>
        async Task ExecuteToggleBiometricsSwitchCommand()
        {
            IsLoading = true;

            try
            {
                AnalyticsHelper.LogEventsToGoogleAnalytics("Preference", 
                    "ToggleBiometricsSwitchCommand", "Toggle biometrics button tapped");

                if (IsBiometricsLoginEnabled)
                {
                    // Enabling goes through the device settings check inherited from the base
                    // class; disabling saves false directly.
                    isEnableBiometricsClicked = true;
                    await CheckDeviceSettingsAndSaveBiometricsLoginFlag();
                }
                else
                {
                    AuthenticationHandler.SaveBiometricLoginEnabledFlag(false);
                }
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
        #endregion

        #region Methods...
        /// <summary>
        /// Each early return keeps the earlier state: a service error shows a popup, and an empty
        /// category list leaves the bound lists and notificationCategoryListTemp as they were.
        /// </summary>
        async Task FillNotificationPreferences()
        {
            var serviceResponse = await PreferenceHandler.GetNotificationPreferences();

            if (!HandleServiceCallErrors(serviceResponse, showErrorPopup: true))
                return;

            // Assigned before the category check, so details are kept even when no categories come
            // back.
            preferencesDetails = serviceResponse.Result;

            if (preferencesDetails.NotificationPreferences == null
                || !preferencesDetails.NotificationPreferences.CategoryList.HasValidItem())
                return;

            List<NotificationCategory> categoryList = preferencesDetails.NotificationPreferences.CategoryList;
            notificationCategoryListTemp = categoryList.Clone();

            List<NotificationCategory> notificationCategories = new();
            // The working list is rebuilt through PreferenceHandler from every loaded category;
            // every filter below reads this list, not categoryList.
            categoryList.ForEach(item => PreferenceHandler.RearrangeNotificationCategories(notificationCategories, item));

            var summaryDigestNotifications = notificationCategories.Where(item => NotificationSettings.DIGEST_ID_LIST.Contains(item.NotificationTypeId));
            if (summaryDigestNotifications.HasValidItem())
            {
                SummaryDigestNotificationList = PreferenceHandler.GetSummaryDigestNotifications(summaryDigestNotifications.ToList());
                HasSummaryDigestNotifications = SummaryDigestNotificationList.HasValidItem();
            }

            // Type 1 entries become "My Business" and type -2 entries "My Downline". With no type
            // 1 entry the new business section stays hidden even if type -2 entries exist.
            var newBusinessOwnNotifications = notificationCategories.Where(item => item.NotificationTypeId == 1);
            if (newBusinessOwnNotifications.HasValidItem())
            {
                HasNewBusinessNotifications = true;
                var newBusinessDownlineNotifications = notificationCategories.Where(item => item.NotificationTypeId == -2);

                if (newBusinessDownlineNotifications.HasValidItem())
                {
                    // Only the first own and first downline entries get IsSeparatorHidden, and
                    // only in the grouped layout.
                    newBusinessOwnNotifications.FirstOrDefault().IsSeparatorHidden = newBusinessDownlineNotifications.FirstOrDefault().IsSeparatorHidden = true;
                    NewBusinessGroupedList = new Dictionary<string, List<NotificationCategory>>
                    {
                        { "My Business", newBusinessOwnNotifications.ToList() },
                        { "My Downline", newBusinessDownlineNotifications.ToList() }
                    };
                    HasBothOwnAndDownlineBusiness = true;
                }
                else
                {
                    NewBusinessCategoryList = newBusinessOwnNotifications.ToList();
                }
            }

            // Anything not in CI_NB_ID_LIST, digest types included unless that list holds them,
            // lands here.
            var notificationCategoryAlerts = notificationCategories.Where(item => !NotificationSettings.CI_NB_ID_LIST.Contains(item.NotificationTypeId));
            if (notificationCategoryAlerts.HasValidItem())
            {
                NotificationCategoryList = notificationCategoryAlerts.ToList();
            }
        }

        /// <summary>
        /// Keeps at least one channel on for agent new business notifications. Example: email and
        /// SMS both shown, SMS already off, user unticks email with isEmailOption true; every guard
        /// passes, the alert shows and email is ticked again.
        /// </summary>
        public void CheckForMandatoryOptIn(NotificationItem notification, int categoryId, bool isEmailOption)
        {
            if (!isPageLoaded)
                return;

            // Check if logged in enity is Agent
            if (!PartyRole.AGENT_ROLES.Contains(BusinessFacade.Instance.AgentProfile.WebRole))
                return;

            // Check if "Allow notifications from ESI" is off or category is not New business or notification item is not one of the Ownus_life new business notification
            if (preferencesDetails.EmailToAgent || categoryId != 1
                || !NotificationSettings.NB_OWN_LIFE_SUB_ID_LIST.Contains(notification.NotificationSubTypeId))
                return;

            // Check if Opting out of both email and SMS?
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
        /// Counts only the channels that are shown. Example: ShowSMS true, ShowEmail false,
        /// IsSMSSelected false gives true. With neither channel shown it returns false, so no alert
        /// appears.
        /// </summary>
        bool IsOptingOutOfBothEmailAndSMS(NotificationItem notification)
        {
            if (notification.Optin.ShowSMS && notification.Optin.ShowEmail)
                return (!notification.Optin.IsSMSSelected && !notification.Optin.IsEmailSelected);
            else if (notification.Optin.ShowSMS)
                return !notification.Optin.IsSMSSelected;
            else if (notification.Optin.ShowEmail)
                return !notification.Optin.IsEmailSelected;

            return false;
        }

        /// <summary>
        /// Preferences are saved on leaving the page rather than on each toggle.
        /// </summary>
        public override void OnDisappearing()
        {
            base.OnDisappearing();
            UpdateNotificationPreferences();
        }

        void UpdateNotificationPreferences()
        {
            // The text number comes from the approved ESI contact when AgentHandler reports one,
            // else from the mobile phone contact.
            string contactType = AgentHandler.IsESIPhoneNumber()
                ? "ApprovedESITextNumber"
                : "MobilePhone";

            string textNumber = Helpers.GetContact(BusinessFacade.Instance.AgentProfile.Contacts, contactType);

            //If number is empty, not updating preference
            if (string.IsNullOrWhiteSpace(textNumber))
                return;

            //If preferences were never loaded, there is nothing to update
            if (notificationCategoryListTemp == null)
                return;

            List<NotificationCategory> notificationCategories = new();
            if (NotificationCategoryList.HasValidItem())
            {
                notificationCategories.AddRange(NotificationCategoryList);
            }

            // The CI category can be null when none of type 5 was loaded and is then left out; the
            // new business category is never null, so it is always sent, even with an empty item
            // list.
            var ciNotificationCategory = UpdateCINotificationCategory();
            if (ciNotificationCategory != null)
            {
                notificationCategories.Add(ciNotificationCategory);
            }

            var nbNotificationCategory = UpdateNBNotificationCategory();
            if (nbNotificationCategory != null)
            {
                notificationCategories.Add(nbNotificationCategory);
            }

            // The list order is the other categories, then CI, then new business.
            PreferenceHandler.UpdateNotificationPreferences(notificationCategories, textNumber, preferencesDetails.UserConfirmed);

            UserActivityLogHandler.LogUserActivity(UserActivityLogType.MiscellaneousActivity, "");
        }

        /// <summary>
        /// Returns the loaded type 5 category unchanged when there are no digest items, or when
        /// every digest item has sub-type 3, which belongs to new business.
        /// </summary>
        NotificationCategory UpdateCINotificationCategory()
        {
            var ciNotificationCategory = notificationCategoryListTemp.FirstOrDefault(item => item.NotificationTypeId == 5);

            if (!HasSummaryDigestNotifications)
                return ciNotificationCategory; // Old notification list

            var summaryDigestAgentCI = SummaryDigestNotificationList.FirstOrDefault(item => item.NotificationSubTypeId != 3);
            if (summaryDigestAgentCI == null)
                return ciNotificationCategory; // Old notification list

            NotificationOption ciEmailOption = new();
            NotificationOption ciSMSOption = new();
            NotificationOption ciAlertEmailOption = new();
            NotificationOption ciAlertSMSOption = new();

            // Example: IsDaily true, email on, SMS off: sub-type 28 gets IsEmailSelected true, 30
            // gets IsSMSSelected false, and 29 and 31 get new default options.
            if (summaryDigestAgentCI.Optin.IsDaily)
            {
                ciEmailOption.IsEmailSelected = summaryDigestAgentCI.Optin.IsEmailSelected;
                ciSMSOption.IsSMSSelected = summaryDigestAgentCI.Optin.IsSMSSelected;
            }
            else
            {
                ciAlertEmailOption.IsEmailSelected = summaryDigestAgentCI.Optin.IsEmailSelected;
                ciAlertSMSOption.IsSMSSelected = summaryDigestAgentCI.Optin.IsSMSSelected;
            }

            // Each of the sub-types 28, 30, 29 and 31 that the loaded CI category holds gets its
            // option; a missing one is skipped. Only one pair gets the agent's choices, the other
            // pair is reset to fresh options, so a daily digest clears the alert options and vice
            // versa.
            ciNotificationCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 28)?.Optin = ciEmailOption;
            ciNotificationCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 30)?.Optin = ciSMSOption;
            ciNotificationCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 29)?.Optin = ciAlertEmailOption;
            ciNotificationCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 31)?.Optin = ciAlertSMSOption;

            return ciNotificationCategory;
        }

        NotificationCategory UpdateNBNotificationCategory()
        {
            // Built from scratch each time, so the items sent are only those gathered below, not
            // the loaded type 1 list.
            var nbNotificationCategory = new NotificationCategory
            {
                NotificationTypeId = 1,
                CategoryTitle = "New Business",
                NotificationList = new List<NotificationItem>()
            };
            var actualNBNotificationCategory = notificationCategoryListTemp.FirstOrDefault(item => item.NotificationTypeId == 1);

            if (HasNewBusinessNotifications)
            {
                if (HasBothOwnAndDownlineBusiness)
                {
                    // Grouped layout: own items first, then downline items, each flattened from
                    // their categories.
                    var myBusinessNotificationItems = NewBusinessGroupedList["My Business"].SelectMany(item => item.NotificationList);
                    nbNotificationCategory.NotificationList.AddRange(myBusinessNotificationItems);

                    var myDownlineNotificationItems = NewBusinessGroupedList["My Downline"].SelectMany(item => item.NotificationList);
                    nbNotificationCategory.NotificationList.AddRange(myDownlineNotificationItems);
                }
                else
                {
                    var newBusinessNotificationItems = NewBusinessCategoryList.SelectMany(item => item.NotificationList);
                    nbNotificationCategory.NotificationList.AddRange(newBusinessNotificationItems);

                    // Without a downline group the loaded downline sub-type items are carried over
                    // as loaded, so they are still sent.
                    var alertNotificationItems = actualNBNotificationCategory.NotificationList.Where(item => NotificationSettings.NB_DOWNLINE_SUB_ID_LIST.Contains(item.NotificationSubTypeId));
                    if (alertNotificationItems.HasValidItem())
                        nbNotificationCategory.NotificationList.AddRange(alertNotificationItems);
                }
            }

            // Sub-type 3 comes from the digest list when digest items exist, else from the loaded
            // type 1 category, and is appended last; when neither has it, nothing is added.
            var downlineNotificationItem = (HasSummaryDigestNotifications ? SummaryDigestNotificationList : actualNBNotificationCategory?.NotificationList)?.FirstOrDefault(item => item.NotificationSubTypeId == 3);
            if (downlineNotificationItem != null)
                nbNotificationCategory.NotificationList.Add(downlineNotificationItem);

            return nbNotificationCategory;
        }
        #endregion
    }
}
