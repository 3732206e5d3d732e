using SQLite;

namespace NordaVo.Models
{
    /// <summary>
    /// User activity event class.
    /// </summary>
    public class UserActivityEvent : EntityBase
    {
        /// <summary>
        /// The event id of a portal content page viewed.
        /// </summary>
        public const int PortalContent = 371;
        /// <summary>
        /// The event id of the annuity training opened from the things to do.
        /// </summary>
        public const int ThingsToDo_AnnualTraining = 372;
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
