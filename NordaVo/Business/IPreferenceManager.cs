/*
 * Declares notification and mailing preference operations: checking whether notification
 * preferences are set, fetching and updating them, reordering categories, deriving summary digest
 * items, and fetching and updating mailing preferences.
 */
using NordaVo.Models;

namespace NordaVo.Business
{
    public interface IPreferenceManager : IBaseManager, IDisposable
    {
        Task<bool> CheckIfNotificationPreferencesSet();

        Task<ServiceResponse<NotificationPreferencesDetails>> GetNotificationPreferences();

        /// <summary>
        /// Returns nothing, so any reordering can only show up in the list passed in.
        /// </summary>
        void RearrangeNotificationCategories(List<NotificationCategory> categoryList, NotificationCategory item);

        List<NotificationItem> GetSummaryDigestNotifications(List<NotificationCategory> categoryList);

        /// <summary>
        /// isContactUpdate is optional and defaults to false.
        /// </summary>
        Task<ServiceResponse<bool>> UpdateNotificationPreferences(List<NotificationCategory> preferences, string mobileNumber, bool isUserConfirmed, bool isContactUpdate = false);

        Task<ServiceResponse<List<MailingPreferenceResponse>>> GetMailingPreferences();

        Task<ServiceResponse<List<MailingPreference>>> UpdateMailingPreferences(List<MailingPreference> preferenceList);
    }
}
