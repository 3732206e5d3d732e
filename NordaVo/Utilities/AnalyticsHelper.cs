/*
 * Forwards screen, exception and event logging to an IGoogleAnalytics handler that is resolved
 * from DependencyProvider on first use, passing the same tracking id with every call. The logging
 * methods queue their work onto the main thread, while InitializeGoogleAnalytics runs on the
 * caller's thread.
 */
using Microsoft.Maui.ApplicationModel;

namespace NordaVo.Utilities
{
	public class AnalyticsHelper
	{
		#region fieldvariables

		private static IGoogleAnalytics googleAnalyticsHandler;

		#endregion

		#region Properties

		private static IGoogleAnalytics GoogleAnalyticsHandler
		{
			get
			{
				// The handler is resolved on first access and then cached; with no lock,
				// concurrent first calls may each resolve it.
				if (googleAnalyticsHandler == null)
					googleAnalyticsHandler = DependencyProvider.Instance.GetInstance<IGoogleAnalytics>();

				return googleAnalyticsHandler;
			}
		}

		#endregion

		#region Public methods

		public static void InitializeGoogleAnalytics()
		{
			GoogleAnalyticsHandler.InitAnalytics("UA-00000000-0");
		}

		public static void LogScreenToGoogleAnalytics(string screenName)
		{
			// The call is queued rather than run inline, so this method returns before the screen
			// is logged.
			MainThread.BeginInvokeOnMainThread(() => GoogleAnalyticsHandler.LogScreens(screenName, "UA-00000000-0"));
		}

		public static void LogExceptionToGoogleAnalytics(string description)
		{
			MainThread.BeginInvokeOnMainThread(() => GoogleAnalyticsHandler.LogExceptions(description, "UA-00000000-0"));
		}

		public static void LogEventsToGoogleAnalytics(string action, string category, string label, long value = 0)
		{
			MainThread.BeginInvokeOnMainThread(() => GoogleAnalyticsHandler.LogEvents(action, category, label, value, "UA-00000000-0"));
		}

		#endregion
	}
}
