/*
 * Contract requiring an implementing type to expose a readable and writable integer Id.
 */
using SQLite;

namespace NordaVo.Model
{
    public interface IEntityBase
    {
        int Id { get; set; }
    }
}
