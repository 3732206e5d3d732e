namespace NordaVo.Utilities
{
    /// <summary>
    /// Logs the app's messages and errors.
    /// </summary>
    public interface IAppLogService
    {
        void LogMessage(string title, string message, Dictionary<string, string> additionalInfo = null);

        void LogError(Exception exception, bool trackUnderUserActivity = false);
    }
}
