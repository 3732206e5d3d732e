/*
 * ServiceResponse wraps a typed result with a success flag, a flag for whether to show the error,
 * and the message. ServiceErrorResponse carries an error code and message.
 */
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public sealed class ServiceResponse<T>
    {
        public bool IsSuccess { get; set; }

        public T Result { get; set; }

        public bool DisplayError { get; set; }

        public string ErrorMessage { get; set; }
    }

    public class ServiceErrorResponse
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
