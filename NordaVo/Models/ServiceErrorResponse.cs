namespace NordaVo.Models
{
    /// <summary>
    /// Service error response
    /// </summary>
    public class ServiceErrorResponse
    {
        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        public string ErrorCode { get; set; }
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
