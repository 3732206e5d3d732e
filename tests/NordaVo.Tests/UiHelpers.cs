using System.Reflection;
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.Platform;
using Xunit;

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
        /// Taps a view: runs the tap recognizers of it, or of the first view in it that has some.
        /// </summary>
        public static void Tap(View view)
        {
            view = Find<View>(view, touched => touched.GestureRecognizers.OfType<TapGestureRecognizer>().Any());
            MethodInfo sendTapped = typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic);
            foreach (TapGestureRecognizer tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
            {
                sendTapped.Invoke(tap, new object[] { view, null });
            }
        }

        /// <summary>
        /// Taps the cell with the text in the calendar's grid shown, one that can be tapped, as the phone shows its cells.
        /// </summary>
        public static void TapCell(View calendar, string text)
        {
            Func<CalendarCell, bool> shown = cell => cell.Text == text && !cell.IsDisabled;
            CollectionView grid = calendar.GetVisualTreeDescendants().OfType<CollectionView>().First(view => view.IsVisible && view.ItemsSource?.OfType<CalendarCell>().Any(shown) == true);
            CalendarCell item = grid.ItemsSource.OfType<CalendarCell>().First(shown);
            var cell = (View)(grid.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, grid) : grid.ItemTemplate).CreateContent();
            cell.BindingContext = item;
            Tap(cell);
        }

        /// <summary>
        /// Finds the first view of the type on the screen under root that matches.
        /// </summary>
        public static T Find<T>(IVisualTreeElement root, Func<T, bool> match = null) where T : class
        {
            if (root is T found && (match == null || match(found)))
            {
                return found;
            }

            return root.GetVisualChildren().Select(child => Find(child, match)).FirstOrDefault(view => view != null);
        }

        /// <summary>
        /// Taps the button with the text.
        /// </summary>
        public static void TapButton(IVisualTreeElement root, string text) => Tap(Find<CustomButton>(root, button => button.Text == text));

        /// <summary>
        /// Types the text into the entry with the header.
        /// </summary>
        public static void Type(IVisualTreeElement root, string header, string text) => Find<CustomEntry>(root, entry => entry.HeaderText == header).EntryText = text;

        /// <summary>
        /// Waits, up to ten seconds, until what a tap started has happened.
        /// </summary>
        public static async Task WaitUntil(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                await Task.Delay(50);
            }

            Assert.True(done(), "What the tap started did not finish.");
        }

        /// <summary>
        /// Taps the view once the app is free, as a person waits for it, and waits until what the tap starts has happened.
        /// </summary>
        public static Task TapWhenFree(View view, Func<bool> done) => ActWhenFree(() => { Tap(view); return Task.CompletedTask; }, done);

        /// <summary>
        /// Does the action once the app is free (it ignores a tap while it is busy) and waits until what it starts has happened.
        /// </summary>
        public static async Task ActWhenFree(Func<Task> action, Func<bool> done)
        {
            var navigator = NordaVo.Utilities.DependencyProvider.Instance.GetInstance<NordaVo.Utilities.INavigationService>();
            await WaitUntil(() => !navigator.IsBusy);
            await action();
            await WaitUntil(done);
        }

        /// <summary>
        /// Gives the page the app shows now.
        /// </summary>
        public static Page CurrentPage => App.Navigation.NavigationStack[^1];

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
