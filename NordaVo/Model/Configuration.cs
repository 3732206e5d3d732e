/*
 * A key-value setting row that inherits its auto-increment Id key from EntityBase.
 */
namespace NordaVo.Model
{
    public class Configuration : EntityBase
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
