/*
 * Builds timestamped, multi-line text entries for free-form messages and for exceptions, with the
 * time written as month-day-year and 24-hour clock. LogError can also send the exception's
 * message, inner message and stack trace to the user-activity log manager from DependencyProvider,
 * under the Exception user event.
 */
using System.Text;
using NordaVo.Business;
using NordaVo.Utilities;

namespace NordaVo.Framework;

public class AppLogService : IAppLogService
{
    #region Public Methods

    public void LogMessage(string title, string message, Dictionary<string, string>? additionalInfo = null)
    {
        StringBuilder builder = new();

        builder.Append($"#APP LOG: {DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss")}");
        builder.Append($"\n{title}: {message}");

        // HasValidItem guards the loop, so a null or empty dictionary leaves only the header and
        // title lines, and each pair becomes its own "Key: Value" line.
        if (additionalInfo.HasValidItem())
        {
            foreach (var info in additionalInfo!)
            {
                builder.Append($"\n{info.Key}: {info.Value}");
            }
        }
    }

    public void LogError(Exception exception, bool trackUnderUserActivity = false)
    {
        StringBuilder builder = new();

        builder.Append($"#APP EXCEPTION: {DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss")}");
        builder.Append($"\nException Message: {exception.Message}");
        // With no inner exception this line is still appended and simply ends after the colon.
        builder.Append($"\nInner Exception: {exception.InnerException?.Message}");
        builder.Append($"\nStack Trace: {exception.StackTrace}");

        if (trackUnderUserActivity)
        {
            var additionalInfo = new Dictionary<string, object?>
            {
                { "Message", exception.Message },
                { "Inner Exception", exception.InnerException?.Message },
                { "StackTrace", exception.StackTrace }
            };
            
            // The enum is converted to its integer code, and a null inner message goes through as
            // a null dictionary value.
            DependencyProvider.Instance.GetInstance<IUserActivityLogManager>().LogUserActivity(Convert.ToInt32(UserEvents.Exception),
                                                                                               "Exception", "",
                                                                                               additionalInfo);
        }
    }


    #endregion Public Methods
}
