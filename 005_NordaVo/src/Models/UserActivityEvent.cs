using SQLite;

namespace NordaVo.Models
{
    /// <summary>
    /// User activity event class.
    /// </summary>
    public class UserActivityEvent : EntityBase
    {
        /// <summary>
        /// Gets or sets the event identifier.
        /// </summary>
        public int EventId { get; set; }
        /// <summary>
        /// Gets or sets the event.
        /// </summary>
        public string Event { get; set; }
        /// <summary>
        /// Gets or sets the event source identifier.
        /// </summary>
        public int EventSourceId { get; set; }
        /// <summary>
        /// Gets or sets the event source.
        /// </summary>
        public string EventSource { get; set; }
    }
}
