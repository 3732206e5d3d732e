/*
 * An error payload with a code and two separate text fields, ErrorMessage and Message.
 */
using NordaVo.Model.Common;

namespace NordaVo.Model
{
    public class ErrorResponse
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
        public string Message { get; set; }
    }
}
