/*
 * A SQLite row describing an activity event type: a numeric id and name, plus a source id and
 * name.
 */
namespace NordaVo.Model
{
    public class UserActivityEvent : EntityBase
    {
        #region Properties

        public int EventId { get; set; }

        public string Event { get; set; }

        public int EventSourceId { get; set; }

        public string EventSource { get; set; }

        #endregion
    }
}
