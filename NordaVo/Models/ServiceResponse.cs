namespace NordaVo.Models
{
    /// <summary>
    /// Service response
    /// </summary>
    public sealed class ServiceResponse<T>
    {
        /// <summary>
        /// Gets or sets a value indicating whether this instance is success.
        /// </summary>
        public bool IsSuccess { get; set; }
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        public T Result { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is error displayed.
        /// </summary>
        public bool DisplayError { get; set; }
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
