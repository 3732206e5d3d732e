/*
 * Describes one web service call: the operation, request type, host, security and encoding flags,
 * an optional timeout, and session and authentication data.
 */
using Newtonsoft.Json;
using NordaVo.Application.Common;
using NordaVo.Model;
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public class ServiceUrlInfo
    {
        public ServiceType Operation { get; set; }
        public WebServiceRequestType RequestType { get; set; }
        public string DNS { get; set; }
        public bool IsSecure { get; set; }
        public bool EncodingRequired { get; set; }
        /// <summary>
        /// Nullable, so null means no timeout was given.
        /// </summary>
        public int? Timeout { get; set; }
        public string SessionID { get; set; }
        public AuthenticationInfo AuthenticationInfo { get; set; }
        public string UserId { get; set; }
        public string WritingAgentUserId { get; set; }

        public ServiceUrlInfo()
        {
            // Secure by default. EncodingRequired stays false unless set.
            IsSecure = true;
        }
    }
}
