namespace NordaVo.Utilities
{
    /// <summary>
    /// The platform's analytics service, which AnalyticsHelper calls.
    /// </summary>
    public interface IGoogleAnalytics
    {
        void InitAnalytics(string trackingID);

        void LogScreens(string screenName, string trackingID);

        void LogEvents(string action, string category, string label, long value, string trackingID);

        void LogExceptions(string description, string trackingID);
    }
}
