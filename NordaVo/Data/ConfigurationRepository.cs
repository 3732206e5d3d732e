using NordaVo.Models;

namespace NordaVo.Data
{
    /// <summary>
    /// The stored configuration items, by key.
    /// </summary>
    public interface IConfigurationRepository
    {
        Configuration GetConfigurationItemByKey(string key);

        int SaveItem(Configuration item);
    }

    /// <summary>
    /// The stored configuration items, by key.
    /// </summary>
    public class ConfigurationRepository : BaseRepository, IConfigurationRepository
    {
        /// <summary>
        /// Gets the item of the key, or null.
        /// </summary>
        public Configuration GetConfigurationItemByKey(string key)
        {
            return Database.Table<Configuration>().FirstOrDefault(item => item.Key == key);
        }

        /// <summary>
        /// Saves the item; an item without an id replaces the stored item of its key.
        /// </summary>
        public int SaveItem(Configuration item)
        {
            if (item.Id == 0)
            {
                item.Id = GetConfigurationItemByKey(item.Key)?.Id ?? 0;
            }

            return Save(item);
        }
    }
}
