namespace NordaVo.Models
{
    /// <summary>
    /// Service URL information
    /// </summary>
    public class ServiceUrlInfo
    {
        /// <summary>
        /// Gets or sets the operation.
        /// </summary>
        public ServiceType Operation { get; set; }
        /// <summary>
        /// Gets or sets the type of the request.
        /// </summary>
        public WebServiceRequestType RequestType { get; set; }
        /// <summary>
        /// Gets or sets the D ns.
        /// </summary>
        public string DNS { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is secure.
        /// </summary>
        public bool IsSecure { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is encoding required.
        /// </summary>
        public bool EncodingRequired { get; set; }
        /// <summary>
        /// Gets or sets the timeout.
        /// </summary>
        public int? Timeout { get; set; }
        /// <summary>
        /// Gets or sets the session identifier.
        /// </summary>
        public string SessionID { get; set; }
        /// <summary>
        /// Gets or sets the authentication info.
        /// </summary>
        public AuthenticationInfo AuthenticationInfo { get; set; }
        /// <summary>
        /// Gets or sets the user identifier.
        /// </summary>
        public string UserId { get; set; }
        /// <summary>
        /// Gets or sets the writing agent user identifier.
        /// </summary>
        public string WritingAgentUserId { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:NordaVo.Models.ServiceUrlInfo"/> class.
        /// </summary>
        public ServiceUrlInfo()
        {
            // Requests default to secure, so IsSecure must be set to false explicitly for the
            // other mode. Timeout stays null unless set, and EncodingRequired defaults to false.
            // AuthenticationInfo, SessionID and both user ids are null until assigned.
            IsSecure = true;
        }
    }
}
