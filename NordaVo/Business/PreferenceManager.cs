/*
 * Loads, reshapes and saves an agent's notification and mailing preferences through
 * InvokeWebService calls, taking user ids and profile data from BusinessFacade.Instance.
 * GetNotificationPreferences fetches the raw categories, and RearrangeNotificationCategories is
 * then called once per raw category. It edits items in place and appends display-ready categories
 * to a list the caller owns. GetSummaryDigestNotifications reads that rearranged list by type id 5
 * and the synthetic id -1. UpdateNotificationPreferences posts categories back and usually
 * broadcasts a THINGS_TO_DO_UPDATE message. Both mailing methods and GetNotificationPreferences
 * turn exceptions into a generic error response.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.Business
{
    public class PreferenceManager : BaseManager, IPreferenceManager
    {
        /// <summary>
        /// Returns response.Result without checking IsSuccess, so a failed call is not reported to
        /// the caller. The header carries the encrypted logged-in id and the body the plain one.
        /// </summary>
        public async Task<bool> CheckIfNotificationPreferencesSet()
        {
            ServiceUrlInfo serviceInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.IsPreferenceAvailable,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId
            };

            var inputParams = new
            {
                userPK = BusinessFacade.Instance.LoggedInAgentUserId
            };

            var response = await InvokeWebService<bool>(serviceInfo, "app-agent-appservice/v1/ispreferenceavailable", inputParams);
            return response.Result;
        }

        /// <summary>
        /// Returns the same errorResponse for a reported failure, a null Result or any exception,
        /// so callers only need to inspect the ServiceResponse. The header uses
        /// CurrentAgentEncryptedUserId, while the URL path embeds LoggedInAgentUserId.
        /// </summary>
        public async Task<ServiceResponse<NotificationPreferencesDetails>> GetNotificationPreferences()
        {
            var errorResponse = new ServiceResponse<NotificationPreferencesDetails>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                ServiceUrlInfo serviceInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.GetPreferences,
                    RequestType = WebServiceRequestType.Get,
                    UserId = BusinessFacade.Instance.CurrentAgentEncryptedUserId
                };

                var serviceUrl = string.Format("app-agent-appservice/v1/notifications/{0}/getuserpreferences", BusinessFacade.Instance.LoggedInAgentUserId);

                var response = await InvokeWebService<NotificationPreferencesDetails>(serviceInfo, serviceUrl, null);

                if (!response.IsSuccess || response.Result == null)
                {
                    return errorResponse;
                }

                return response;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        /// <summary>
        /// Appends zero or more categories to categoryList for one raw category. Items pass through
        /// UpdateNotificationItem, which edits them and keeps only those that show email or SMS.
        /// Type 1 is split into several categories by SegregateNBNotifications. Any other type
        /// becomes one category carrying channel flags and column widths.
        /// </summary>
        public void RearrangeNotificationCategories(List<NotificationCategory> categoryList, NotificationCategory item)
        {
            if (!item.NotificationList.HasValidItem(false))
            {
                return;
            }

            var notificationsList = new List<NotificationItem>();
            item.NotificationList.ForEach((n) =>
            {
                UpdateNotificationItem(notificationsList, n);
            });

            // Checked again after filtering because every item may have been dropped for showing
            // neither channel, and then no category is added.
            if (!notificationsList.HasValidItem(false))
            {
                return;
            }

            //New Business
            if (item.NotificationTypeId == 1)
            {
                SegregateNBNotifications(notificationsList, categoryList);
            }
            else
            {
                UpdateNotificationChannelDisplay(notificationsList, out bool hasEmailOption, out bool hasSMSOption);

                categoryList.Add(new NotificationCategory
                {
                    NotificationTypeId = item.NotificationTypeId,
                    CategoryTitle = item.CategoryTitle,
                    NotificationList = notificationsList,
                    HasEmailOption = hasEmailOption,
                    HasSMSOption = hasSMSOption
                });
            }
        }

        /// <summary>
        /// Builds summary digest rows from an already rearranged list, using only the first
        /// category of each type. Type 5 gives a combined row if GetCISummaryDigest returns one,
        /// and the synthetic -1 category from SegregateNBNotifications gives another. The result
        /// holds zero, one or two items.
        /// </summary>
        public List<NotificationItem> GetSummaryDigestNotifications(List<NotificationCategory> categoryList)
        {
            var summaryDigestNotifications = new List<NotificationItem>();
            var ciCategory = categoryList.FirstOrDefault(item => item.NotificationTypeId == 5);
            if (ciCategory != null)
            {
                var ciSummaryDigest = GetCISummaryDigest(ciCategory);
                if (ciSummaryDigest != null)
                {
                    summaryDigestNotifications.Add(ciSummaryDigest);
                }
            }

            var uwCategory = categoryList.FirstOrDefault(item => item.NotificationTypeId == -1);
            if (uwCategory != null)
            {
                // The -1 category is created with exactly one notification, so index 0 exists when
                // the list came from RearrangeNotificationCategories.
                summaryDigestNotifications.Add(new NotificationItem
                {
                    NotificationSubTypeId = uwCategory.NotificationList[0].NotificationSubTypeId,
                    NotificationText = uwCategory.CategoryTitle,
                    Optin = uwCategory.NotificationList[0].Optin
                });
            }

            return summaryDigestNotifications;
        }

        /// <summary>
        /// Sends the whole category list with the profile's Email contact and the given mobile
        /// number. There is no try/catch here, so exceptions reach the caller, unlike the other
        /// service methods.
        /// </summary>
        public async Task<ServiceResponse<bool>> UpdateNotificationPreferences(List<NotificationCategory> preferences, string mobileNumber, bool isUserConfirmed, bool isContactUpdate = false)
        {
            var serviceInfo = new ServiceUrlInfo
            {
                Operation = ServiceType.UpdatePreferences,
                RequestType = WebServiceRequestType.Post,
                UserId = BusinessFacade.Instance.CurrentAgentEncryptedUserId
            };

            var preferenceDetails = new NotificationPreferencesDetails()
            {
                NotificationPreferences = new NotificationPreferences
                {
                    CategoryList = preferences
                },
                Email = BusinessFacade.Instance.AgentProfile.Contacts.GetContact("Email"),
                MobileNo = mobileNumber,
                UserConfirmed = isUserConfirmed
            };

            var response = await InvokeWebService<bool>(serviceInfo, "app-agent-appservice/v1/notifications/addupdateuserpreferences", preferenceDetails);

            // Sent once the call returns, whether or not it succeeded, and skipped only when
            // isContactUpdate is true.
            if (!isContactUpdate)
                WeakReferenceMessenger.Default.Send(new StringValueChangedMessage("THINGS_TO_DO_UPDATE", "change"));

            return response;
        }

        public async Task<ServiceResponse<List<MailingPreferenceResponse>>> GetMailingPreferences()
        {
            var errorResponse = new ServiceResponse<List<MailingPreferenceResponse>>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                ServiceUrlInfo serviceInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.GetMailingPreference,
                    RequestType = WebServiceRequestType.Post,
                    UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                    WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
                };

                var agencyNumbers = BusinessFacade.Instance.AgentProfile.AgencyNumbers;
                // An agency number is sent only when the web role is an agent role and the profile
                // holds exactly one agency number. For example, an agent with two agency numbers
                // sends null.
                var agencyNumber = Constants.PartyRole.AGENT_ROLES.Contains(BusinessFacade.Instance.AgentProfile.WebRole) 
                                && agencyNumbers.HasValidItem(false) 
                                && agencyNumbers.Count == 1 ? agencyNumbers.FirstOrDefault() : null;

                var request = new MailingPreferenceRequest
                {
                    UserId = BusinessFacade.Instance.CurrentAgentUserId,
                    AgentNumbers = BusinessFacade.Instance.AgentProfile.ActiveAgentNumbers,
                    AgencyNumber = agencyNumber
                };
                // An unsuccessful response is returned as it came; only exceptions are replaced by
                // errorResponse.
                return await InvokeWebService<List<MailingPreferenceResponse>>(serviceInfo, "app-agent-appservice/v1/getmailingpreferences", request);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        public async Task<ServiceResponse<List<MailingPreference>>> UpdateMailingPreferences(List<MailingPreference> preferenceList)
        {
            var errorResponse = new ServiceResponse<List<MailingPreference>>
            {
                ErrorMessage = "We are sorry! Due to technical difficulties, we are unable to process your request at this time."
            };

            try
            {
                ServiceUrlInfo serviceInfo = new ServiceUrlInfo
                {
                    Operation = ServiceType.UpdateMailingPreference,
                    RequestType = WebServiceRequestType.Post,
                    UserId = BusinessFacade.Instance.LoggedInAgentEncryptedUserId,
                    WritingAgentUserId = BusinessFacade.Instance.DownlineAgentEncryptedUserId
                };

                // Stamps every preference with the current agent's user id before posting. This
                // edits the caller's objects, so the change stays even if the call fails.
                preferenceList.ForEach((item) =>
                {
                    item.User = BusinessFacade.Instance.CurrentAgentUserId;
                });

                return await InvokeWebService<List<MailingPreference>>(serviceInfo, "app-agent-appservice/v1/updatemailingpreferences", preferenceList);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return errorResponse;
            }
        }

        #region Private_method

        /// <summary>
        /// Drops items that show neither channel; surviving items are edited in place and added.
        /// When Notification contains both &lt;i&gt; and &lt;/i&gt;, the text before &lt;i&gt;
        /// becomes NotificationText and the rest, with &lt;/i&gt; removed, becomes the sub text.
        /// For example, "Policy issued &lt;i&gt;daily recap&lt;/i&gt;" gives "Policy issued" and
        /// "daily recap".
        /// </summary>
        private void UpdateNotificationItem(List<NotificationItem> notificationsList, NotificationItem item)
        {
            if (!item.Optin.ShowEmail && !item.Optin.ShowSMS)
            {
                return;
            }

            if (!string.IsNullOrWhiteSpace(item.Notification) && item.Notification.Contains("<i>") && item.Notification.Contains("</i>"))
            {
                item.NotificationText = item.Notification.Substring(0, item.Notification.IndexOf("<i>")).Trim();
                // Adding 3 skips the three characters of the <i> tag, and the split uses the first
                // <i> found.
                item.NotificationSubText = item.Notification.Substring(item.Notification.IndexOf("<i>") + 3).Replace("</i>", "").Trim();
            }
            else
            {
                item.NotificationText = item.Notification;
            }

            //To update the default frequency to daily when back end doesnt provide a value
            if (item.Optin.Frequency == 0)
            {
                item.Optin.Frequency = 1;
            }

            // The two flags are always opposite: frequency 1 is daily, and any other value, such
            // as 2, is weekly.
            item.Optin.IsDaily = item.Optin.Frequency == 1;
            item.Optin.IsWeekly = item.Optin.Frequency != 1;

            notificationsList.Add(item);
        }

        /// <summary>
        /// The first item with subtype 3 becomes its own category with synthetic type id -1, which
        /// GetSummaryDigestNotifications looks for. Items whose subtype is in NB_OWN_SUB_ID_LIST
        /// are grouped by title under type 1. Items in NB_DOWNLINE_SUB_ID_LIST are grouped under
        /// -2, but agent web roles return before that step and get no downline categories.
        /// </summary>
        private void SegregateNBNotifications(List<NotificationItem> notificationsList, List<NotificationCategory> categoryList)
        {
            var uwNotification = notificationsList.FirstOrDefault(n => n.NotificationSubTypeId == 3);
            if (uwNotification != null)
            {
                categoryList.Add(new NotificationCategory
                {
                    NotificationTypeId = -1,
                    CategoryTitle = uwNotification.NotificationTitle,
                    NotificationList = new List<NotificationItem> { uwNotification },
                });
            }

            var nbOwnList = notificationsList.Where(n => Constants.NotificationSettings.NB_OWN_SUB_ID_LIST.Contains(n.NotificationSubTypeId)).ToList();
            if (nbOwnList.HasValidItem(true))
            {
                var ownGroup = GetGroupedNBCategoryList(nbOwnList, 1);
                categoryList.AddRange(ownGroup);
            }

            if (Constants.PartyRole.AGENT_ROLES.Contains(BusinessFacade.Instance.AgentProfile.WebRole))
            {
                return;
            }

            var nbDownlineList = notificationsList.Where(n => Constants.NotificationSettings.NB_DOWNLINE_SUB_ID_LIST.Contains(n.NotificationSubTypeId)).ToList();
            if (nbDownlineList.HasValidItem(true))
            {
                var downlineGroup = GetGroupedNBCategoryList(nbDownlineList, -2);
                categoryList.AddRange(downlineGroup);
            }
        }

        /// <summary>
        /// Creates one category per distinct NotificationTitle, in order of first appearance, each
        /// holding the items with that title. For example, titles A, B, A give category A with two
        /// items and category B with one. Any exception is logged and the categories built so far
        /// are returned.
        /// </summary>
        private List<NotificationCategory> GetGroupedNBCategoryList(List<NotificationItem> notifications, int id)
        {
            var nbCategoryList = new List<NotificationCategory>();
            try
            {
                UpdateNotificationChannelDisplay(notifications, out bool hasEmailOption, out bool hasSMSOption);

                notifications.Select(item => item.NotificationTitle).Distinct().ToList().ForEach((item) =>
                {
                    nbCategoryList.Add(new NotificationCategory
                    {
                        NotificationTypeId = id,
                        CategoryTitle = item,
                        NotificationList = notifications.Where(n => n.NotificationTitle == item).ToList()
                    });
                });

                // Channel flags are set only on the first group. Callers pass only lists that
                // passed HasValidItem(true), so FirstOrDefault finds a category here.
                nbCategoryList.FirstOrDefault().HasSMSOption = hasSMSOption;
                nbCategoryList.FirstOrDefault().HasEmailOption = hasEmailOption;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }

            return nbCategoryList;
        }

        /// <summary>
        /// Gives every item a width of 60 for a channel that any item shows and 0 otherwise, so all
        /// rows line up. For example, if only one item shows SMS, every item still gets
        /// SMSColumnWidth 60.
        /// </summary>
        private void UpdateNotificationChannelDisplay(List<NotificationItem> notifications, out bool hasEmailOption, out bool hasSMSOption)
        {
            // Local copies are needed because out parameters cannot be captured by the lambda
            // below.
            var hasEmail = hasEmailOption = notifications.Any(n => n.Optin.ShowEmail);
            var hasSMS = hasSMSOption = notifications.Any(n => n.Optin.ShowSMS);
            notifications.ForEach((n) =>
            {
                n.Optin.EmailColumnWidth = hasEmail ? 60 : 0;
                n.Optin.SMSColumnWidth = hasSMS ? 60 : 0;
            });
        }

        /// <summary>
        /// Merges the CI items into one digest row that always shows both channels. Returns null
        /// only when the category has no usable items.
        /// </summary>
        private NotificationItem GetCISummaryDigest(NotificationCategory ciCategory)
        {
            if (!ciCategory.NotificationList.HasValidItem(false))
            {
                return null;
            }

            bool isDaily = false, isWeekly = false, isSMSSelected = false, isEmailSelected = false;

            // Each lookup expects subtypes 28 to 31 to be present in the list. If one is missing,
            // it is treated as not selected.
            var isEmailDaily = ciCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 28)?.Optin.IsEmailSelected ?? false;
            var isEmailWeekly = ciCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 29)?.Optin.IsEmailSelected ?? false;

            var isSmsDaily = ciCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 30)?.Optin.IsSMSSelected ?? false;
            var isSmsWeekly = ciCategory.NotificationList.FirstOrDefault(p => p.NotificationSubTypeId == 31)?.Optin.IsSMSSelected ?? false;

            // Daily wins over weekly. For example, weekly email selected together with daily SMS
            // selected gives a daily row with SMS only, and the weekly email choice is dropped. If
            // nothing is selected, the row becomes weekly with both channels unselected.
            if (isSmsDaily || isEmailDaily)
            {
                isDaily = true;
                isSMSSelected = isSmsDaily;
                isEmailSelected = isEmailDaily;
            }
            else
            {
                isWeekly = true;
                isSMSSelected = isSmsWeekly;
                isEmailSelected = isEmailWeekly;
            }

            return new NotificationItem
            {
                NotificationText = ciCategory.CategoryTitle,
                Optin = new NotificationOption
                {
                    ShowSMS = true,
                    ShowEmail = true,
                    IsSMSSelected = isSMSSelected,
                    IsEmailSelected = isEmailSelected,
                    IsDaily = isDaily,
                    IsWeekly = isWeekly
                }
            };
        }

        #endregion
    }
}
