using NordaVo.Models;

namespace NordaVo.Data
{
    /// <summary>
    /// The user activity events (master data) and the logged activities waiting to be sent.
    /// </summary>
    public interface IUserActivityRepository
    {
        int SaveEvents(List<UserActivityEvent> events);

        UserActivityEvent GetEvent(int eventId);

        int AddActivity(UserActivityData activity);

        List<UserActivityData> GetActivities();

        void DeleteActivities(List<UserActivityData> activities);
    }

    /// <summary>
    /// The user activity events (master data) and the logged activities waiting to be sent.
    /// </summary>
    public class UserActivityRepository : BaseRepository, IUserActivityRepository
    {
        /// <summary>
        /// Replaces the stored events with these.
        /// </summary>
        public int SaveEvents(List<UserActivityEvent> events)
        {
            lock (Database)
            {
                Database.DeleteAll<UserActivityEvent>();
                return Database.InsertAll(events);
            }
        }

        /// <summary>
        /// Gets the event of the id, or null.
        /// </summary>
        public UserActivityEvent GetEvent(int eventId)
        {
            return Database.Table<UserActivityEvent>().FirstOrDefault(item => item.EventId == eventId);
        }

        /// <summary>
        /// Adds a logged activity.
        /// </summary>
        public int AddActivity(UserActivityData activity)
        {
            return Save(activity);
        }

        /// <summary>
        /// Gets the logged activities, oldest first.
        /// </summary>
        public List<UserActivityData> GetActivities()
        {
            return Database.Table<UserActivityData>().OrderBy(item => item.Id).ToList();
        }

        /// <summary>
        /// Deletes logged activities that were sent.
        /// </summary>
        public void DeleteActivities(List<UserActivityData> activities)
        {
            lock (Database)
            {
                foreach (UserActivityData activity in activities)
                {
                    Database.Delete(activity);
                }
            }
        }
    }
}
