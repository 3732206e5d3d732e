using System;
using SQLite;

namespace NordaVo.Models
{
    /// <summary>
    /// User login information class.
    /// </summary>
    public class UserLoginInfo : EntityBase
    {
        #region Public Properties
        /// <summary>
        /// Gets or sets username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets Login Time.
        /// </summary>
        public DateTime LoginTime { get; set; }
        /// <summary>
        /// Has device registered
        /// </summary>
        public bool HasDeviceRegistered { get; set; }
        #endregion
    }
}
