using Microsoft.Maui.Storage;
using NordaVo.Models;
using SQLite;

namespace NordaVo.Data
{
    /// <summary>
    /// Base of the repositories: one SQLite database in the app's data folder, shared by all.
    /// </summary>
    public abstract class BaseRepository
    {
        #region fieldvariables

        private const string DATABASE_NAME = "NordaVo.db3";

        private static readonly Lazy<SQLiteConnection> database = new(() =>
        {
            var connection = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, DATABASE_NAME));
            connection.CreateTable<Configuration>();
            connection.CreateTable<UserLoginInfo>();
            connection.CreateTable<UserActivityEvent>();
            connection.CreateTable<UserActivityData>();
            return connection;
        });

        #endregion

        #region Properties

        /// <summary>
        /// Gets the connection to the app's database.
        /// </summary>
        protected static SQLiteConnection Database => database.Value;

        #endregion

        #region Protected methods

        /// <summary>
        /// Inserts a new item, or updates one that has an id.
        /// </summary>
        protected static int Save<T>(T item) where T : EntityBase
        {
            lock (Database)
            {
                return item.Id == 0 ? Database.Insert(item) : Database.Update(item);
            }
        }

        #endregion
    }
}
