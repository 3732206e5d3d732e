using Newtonsoft.Json;
using SQLite;

namespace NordaVo.Models
{
    /// <summary>
    /// Entity base class
    /// </summary>
    public class EntityBase : IEntityBase
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int Id { get; set; }
    }
}
