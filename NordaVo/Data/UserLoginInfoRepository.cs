using NordaVo.Models;

namespace NordaVo.Data
{
    /// <summary>
    /// The stored sign-in information, by user name.
    /// </summary>
    public interface IUserLoginInfoRepository
    {
        UserLoginInfo GetUserLoginInfo(string username);

        int SaveItem(UserLoginInfo item);
    }

    /// <summary>
    /// The stored sign-in information, by user name.
    /// </summary>
    public class UserLoginInfoRepository : BaseRepository, IUserLoginInfoRepository
    {
        /// <summary>
        /// Gets the information of the user, or null.
        /// </summary>
        public UserLoginInfo GetUserLoginInfo(string username)
        {
            return Database.Table<UserLoginInfo>().FirstOrDefault(item => item.Username == username);
        }

        /// <summary>
        /// Saves the information; one without an id replaces the stored information of its user.
        /// </summary>
        public int SaveItem(UserLoginInfo item)
        {
            if (item.Id == 0)
            {
                item.Id = GetUserLoginInfo(item.Username)?.Id ?? 0;
            }

            return Save(item);
        }
    }
}
