using SQLite;

namespace NordaVo.Models
{
    /// <summary>
    /// Configuration class implemented using SQLite database.
    /// </summary>
    public class Configuration : EntityBase
    {
        /// <summary>
        /// Gets or sets configuration key.
        /// </summary>
        /// <value>The key.</value>
        public string Key { get; set; }
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value { get; set; }
    }
}
