using System;

namespace NordaVo.Model
{
    /// <summary>
    /// Local record of sign-ins and whether the device was registered.
    /// </summary>
    public class UserLoginInfo : EntityBase
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the login time.
        /// </summary>
        /// <value>The login time.</value>
        public DateTime LoginTime { get; set; }

        /// <summary>
        /// Gets or sets the login count.
        /// </summary>
        /// <value>The login count.</value>
        public int LoginCount { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this device registered succesfully.
        /// </summary>
        /// <value><c>true</c> if device registered ; otherwise, <c>false</c>.</value>
		public bool HasDeviceRegistered { get; set; }

		#endregion
	}
}
