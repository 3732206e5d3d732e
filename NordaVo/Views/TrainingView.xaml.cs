/*
 * Lists training webinars through the view model and toggles an events calendar from the right
 * navigation icon. Showing the calendar loads this month's trainings and marks their days, and
 * hiding it restores the full list. Picking a date narrows the list to that day, moving between
 * months reloads that month, and a Register button passes its training's registration link to the
 * view model.
 */
using NordaVo.ViewModels;

namespace NordaVo.Views;

/// <summary>
/// The training webinars, month by month, with their calendar.
/// </summary>
public partial class TrainingView : LoggedInBaseView
{
    public TrainingView()
    {
        InitializeComponent();
        CurrentPageScrollView = scrollView;
        RightNavigationIconTapped += OnCalendarIconTapped;
    }

    private double prevScrollY;

    private void OnPageScrolled(object sender, ScrolledEventArgs e) => prevScrollY = OnContentScrolled(e, prevScrollY);

    private TrainingViewModel TrainingVM => (TrainingViewModel)BindingContext;

    private async void OnCalendarIconTapped(object sender, EventArgs e)
    {
        // The visibility is flipped before the test, so the branch reads the new state: a calendar
        // just shown is filled, and one just hidden resets the list.
        eventsCalendar.IsVisible = !eventsCalendar.IsVisible;
        if (eventsCalendar.IsVisible)
        {
            eventsCalendar.SetCalendarMonth(await TrainingVM.FillTrainingListForTheMonth(DateTime.Today, true), true);
        }
        else
        {
            TrainingVM.ResetToCompleteTrainingList();
        }
    }

    private void OnCalendarDateSelected(object sender, DateTime date) => TrainingVM.FillTrainingListForTheDate(date);

    /// <summary>
    /// The trainings of the month the arrows move to, with their days marked.
    /// </summary>
    private async void OnCalendarMonthChanged(object sender, DateTime month) =>
        eventsCalendar.SetCalendarMonth(await TrainingVM.FillTrainingListForTheMonth(month, true));

    private void OnRegisterTapped(object sender, EventArgs e)
    {
        // Taps from a button whose binding context is not a TrainingEvent are ignored.
        if (sender is BindableObject button && button.BindingContext is TrainingEvent training)
        {
            TrainingVM.RegisterForTraining(training.RegistrationUrl);
        }
    }
}
