/*
 * Base class for SQLite rows, giving an auto-increment primary key Id that JsonIgnore leaves out
 * of JSON.
 */
using Newtonsoft.Json;
using NordaVo.Model.Common;
using SQLite;

namespace NordaVo.Model
{
    public class EntityBase : IEntityBase
    {
        [PrimaryKey]
        [AutoIncrement]
        [JsonIgnore]
        public int Id { get; set; }
    }
}
