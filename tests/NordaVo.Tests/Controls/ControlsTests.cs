using NordaVo.Controls;
using NordaVo.Models;
using SkiaSharp;
using SkiaSharp.Views.Maui;
using SkiaSharp.Views.Maui.Controls;
using Xunit;

namespace NordaVo.Tests.Controls
{
    /// <summary>
    /// The rules in the controls that the screens rest on.
    /// </summary>
    public class ControlsTests
    {
        public ControlsTests()
        {
            UiHelpers.StartApp();
        }

        [Fact]
        public void CustomEntryTypesAndTyping()
        {
            var password = new CustomEntry { EntryType = CustomEntryType.Password, ErrorText = "Please enter your password" };
            var inner = password.FindByName<BorderlessEntry>("entry");

            inner.Text = "Agent#2024";

            Assert.True(inner.IsPassword);
            Assert.Equal("Agent#2024", password.EntryText);
            Assert.Equal(string.Empty, password.ErrorText);

            var search = new CustomEntry { EntryType = CustomEntryType.Search };
            // The right icon of a search entry is its clear icon. It shows only while the text has
            // something other than white space.
            var clearIcon = search.FindByName<Image>("rightIcon");
            search.EntryText = "smith";
            Assert.True(clearIcon.IsVisible);
            search.EntryText = "  ";
            Assert.False(clearIcon.IsVisible);

            // The header label stays hidden while the entry is empty.
            var text = new CustomEntry { HeaderText = "Username" };
            Assert.False(text.FindByName<Label>("headerLabel").IsVisible);
            text.EntryText = "JSMITH";
            Assert.True(text.FindByName<Label>("headerLabel").IsVisible);
        }

        [Fact]
        public void CalendarShowsTheSelectedMonthAndMovesAndConfirmsIt()
        {
            var calendar = new CustomCalendar { SelectedDate = new DateTime(2024, 2, 10) };
            int flips = 0;
            calendar.LeftRightClicked += (sender, e) => flips++;
            calendar.OpenCalendar();

            // The child indices tie this test to the calendar's layout order: the day grid is the
            // fifth child.
            var days = (List<CalendarCell>)((CollectionView)((VerticalStackLayout)calendar.Content).Children[4]).ItemsSource;
            // That is six weeks of seven days.
            Assert.Equal(42, days.Count);
            // The leading disabled cells are days of the previous month that fill the first week.
            Assert.Equal(new[] { "28", "29", "30", "31" }, days.TakeWhile(d => d.IsDisabled).Select(d => d.Text));
            Assert.Equal("10", days.Single(d => d.IsSelected).Text);

            var header = (Grid)((VerticalStackLayout)calendar.Content).Children[2];
            // The header's first child steps back one month and raises LeftRightClicked once.
            UiHelpers.Tap((View)header.Children[0]);
            Assert.Equal("January 2024", ((Label)header.Children[1]).Text);
            Assert.Equal(1, flips);

            var buttons = (Grid)((VerticalStackLayout)calendar.Content).Children[^1];
            DateTime? confirmed = null;
            calendar.CloseCalendarTapped += (sender, e) => confirmed = calendar.SelectedDate;
            // The second button of the last row confirms. The selected date stays the chosen day
            // even though the shown month has changed.
            UiHelpers.Tap((View)buttons.Children[1]);
            Assert.Equal(new DateTime(2024, 2, 10), confirmed);
        }

        [Fact]
        [OnDay("2026-12-14")]
        public void EventsCalendarSelectsTheFirstEventDayOfTheMonth()
        {
            var calendar = new EventsCalendar();
            DateTime firstOfMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

            // The strings are the month's event days. The first one is the one expected to be
            // selected.
            calendar.SetCalendarMonth(new List<string> { "12", "20" }, true);

            var days = (List<CalendarCell>)calendar.FindByName<CollectionView>("daysCollection").ItemsSource;
            CalendarCell selected = days.Single(d => d.IsSelected);
            Assert.Equal("12", selected.Text);
            Assert.Equal("Green1", selected.BackgroundColor);
            // Leading disabled cells equal the first day's weekday number, with Sunday as zero.
            Assert.Equal((int)firstOfMonth.DayOfWeek, days.TakeWhile(d => d.IsDisabled).Count());
            // An event day that is not selected gets this two-colour value.
            Assert.Equal("#EDFAFF,#585857", days.First(d => !d.IsDisabled && d.Text == "20").BackgroundColor);
        }

        [Fact]
        public void DoughnutChartDrawsEachShareInItsColour()
        {
            var chart = new DoughnutChart { Stroke = 10 };
            var canvas = (SKCanvasView)chart.Content;
            SKColor right = SKColors.Empty, left = SKColors.Empty;
            canvas.PaintSurface += (sender, e) =>
            {
                using SKImage image = e.Surface.Snapshot();
                using SKBitmap bitmap = SKBitmap.FromImage(image);
                // With a stroke of 10 on a 100-wide canvas, the ring covers about x 90 to 100 on
                // the right and 0 to 10 on the left. These two pixels sample each side.
                right = bitmap.GetPixel(96, 50);
                left = bitmap.GetPixel(3, 50);
            };
            // The canvas is sized first because it paints nothing while it has no size. The
            // handler keeps the pixels from the last paint.
            UiHelpers.Size(canvas, 100, 100);

            // With two equal shares, the test expects the first share to cover the right half and
            // the second share the left half.
            chart.ChartData = new List<ChartData> { new ChartData(1, Colors.Red), new ChartData(1, Colors.Blue) };

            Assert.Equal(SKColors.Red, right);
            Assert.Equal(SKColors.Blue, left);
        }
    }
}
