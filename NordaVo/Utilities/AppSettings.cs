namespace NordaVo.Utilities
{
    /// <summary>
    /// The settings that the host hands in at start: where the services are and the encryption key.
    /// </summary>
    public static class AppSettings
    {
        #region Properties

        /// <summary>
        /// Gets or sets the address of the agents' web services, such as "https://api.agents.example/".
        /// </summary>
        public static string ServicesAddress { get; set; }

        /// <summary>
        /// Gets the addresses that stand for the other hosts the code names (ServiceUrlInfo.DNS), by host name.
        /// </summary>
        public static Dictionary<string, string> HostAddresses { get; } = new();

        /// <summary>
        /// Gets or sets the key of Encrypt and Decrypt.
        /// </summary>
        public static string EncryptionKey { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets the address of a host: the services for none, the address set for a named host, else the host itself over https.
        /// </summary>
        public static string GetHostAddress(string host)
        {
            string address = string.IsNullOrWhiteSpace(host) ? ServicesAddress
                           : HostAddresses.TryGetValue(host, out string hostAddress) ? hostAddress
                           : $"https://{host}";

            if (string.IsNullOrWhiteSpace(address))
            {
                throw new InvalidOperationException("The services address setting is not set.");
            }

            return address.EndsWith('/') ? address : address + "/";
        }

        #endregion
    }
}
