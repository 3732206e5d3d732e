using System.Reflection;
using NordaVo.Platform;

namespace NordaVo.Tests
{
    /// <summary>
    /// What a person does on the screen: the platform and the app's resources are there, and a view can be
    /// tapped and sized.
    /// </summary>
    public static class UiHelpers
    {
        private static readonly Lazy<App> app = new(() =>
        {
            PlatformHost.Install(Directory.CreateTempSubdirectory("nordavo-tests").FullName);
            return new App();
        });

        /// <summary>
        /// Installs the platform stand-in and creates the app with its resources, once.
        /// </summary>
        public static App StartApp() => app.Value;

        /// <summary>
        /// Taps a view: runs the tap recognizers it has.
        /// </summary>
        public static void Tap(View view)
        {
            MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                sendTapped.Invoke(tap, new object[] { view, null });
            }
        }

        /// <summary>
        /// Gives a view its size, as the platform's layout does.
        /// </summary>
        public static void Size(VisualElement view, double width, double height)
        {
#pragma warning disable CS0618
            view.Layout(new Rect(0, 0, width, height));
#pragma warning restore CS0618
        }
    }
}
