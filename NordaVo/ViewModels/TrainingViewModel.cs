/*
 * Loads upcoming webinar events from today onward in pages of 20 and groups them for binding, and
 * lets a calendar switch the view to one month and then to a single day. Init runs
 * FillTrainingList, which stores the first page in trainingList together with currentFilters, and
 * FillNextTrainingRecordSet appends later pages using that same filter object.
 * FillTrainingListForTheMonth caches up to 100 events in trainingListForTheMonth,
 * FillTrainingListForTheDate then filters that cache by day, and ResetToCompleteTrainingList drops
 * the cache so paging works again. Every request goes through FetchTrainingList, which returns
 * null when the call fails.
 */
using CommunityToolkit.Mvvm.Messaging;
using NordaVo.Business;
using NordaVo.Models;
using NordaVo.Utilities;

namespace NordaVo.ViewModels;

public class TrainingViewModel : BaseViewModel
{
    #region GLOBAL VARIABLES

    /// <summary>
    /// Set from the service's "HasMoreRecords" flag on each fetch of the main list; a month fetch
    /// leaves it as it is.
    /// </summary>
    private bool hasMoreRecords;

    /// <summary>
    /// Filter object of the main list; FetchTrainingList updates hasMoreRecords only when it is
    /// handed this object, so paging must pass it back rather than a new one.
    /// </summary>
    private Filters currentFilters;
    /// <summary>
    /// Every page of the main list, appended in order; its Count decides which page is requested
    /// next.
    /// </summary>
    private List<TrainingEvent> trainingList;
    /// <summary>
    /// Non-null while a calendar month is shown, which makes FillNextTrainingRecordSet return at
    /// once; ResetToCompleteTrainingList sets it back to null.
    /// </summary>
    private List<TrainingEvent> trainingListForTheMonth;
    /// <summary>
    /// Distinct TrainingDay values of the cached month, in service order; the first entry picks the
    /// day shown right after a month load.
    /// </summary>
    private List<string> trainingDayListForTheMonth;

    private const string EMPTY_DATA_TEXT_1 = "No training available.";
    private const string EMPTY_DATA_TEXT_2 = "No training available for the selected date.";

    #endregion

    #region UI BINDING VARIABLES

    /// <summary>
    /// Bound list: AgentHandler's grouping for the main list, a single "TRAININGS" group for a
    /// month or day view, or an empty dictionary for a day without events.
    /// </summary>
    private Dictionary<string, List<TrainingEvent>> groupedTrainingList;
    public Dictionary<string, List<TrainingEvent>> GroupedTrainingList
    {
        get { return groupedTrainingList; }
        set { SetProperty(ref groupedTrainingList, value); }
    }

    private bool hasTrainings = false;
    public bool HasTrainings
    {
        get { return hasTrainings; }
        set { SetProperty(ref hasTrainings, value); }
    }

    private string emptyTrainingDataText;
    public string EmptyTrainingDataText
    {
        get { return emptyTrainingDataText; }
        set { SetProperty(ref emptyTrainingDataText, value); }
    }

    #endregion   

    #region BASE METHODS

    /// <summary>
    /// Sets up the navigation bar, waits for the first page, and only then logs the view activity.
    /// </summary>
    public override async void Init(params object[] args)
    {
        base.Init(args);

        PageTitle = "Webinars";

        HasBackNavigation = HasRightNavigationIcon = true;
        RightNavigationIconSource = "CalendarIcon";

        await FillTrainingList();

        UserActivityLogHandler.LogUserActivity((int)UserActivityCodes.ViewTrainings);
    }

    public override void OnAppearing()
    {
        base.OnAppearing();

        Navigator.CurrentPage = PageName.TrainingListPage;
        AnalyticsHelper.LogScreenToGoogleAnalytics("Webinars");
    }

    #endregion

    #region PRIVATE METHODS

    private async Task FillTrainingList()
    {
        // While this is true, FillNextTrainingRecordSet also returns early, so a scroll during the
        // first load cannot request page 2.
        IsCardsLoading = true;
        try
        {
            // Only a start date is set, so the main list runs from today with no end date.
            currentFilters = new Filters
            {
                StartDate = DateTime.Today.ToString("yyyy-MM-dd")
            };

            trainingList = await FetchTrainingList(currentFilters);
            HasTrainings = trainingList.HasValidItem();

            // When nothing came back, GroupedTrainingList keeps its previous value and only
            // HasTrainings changes.
            if (HasTrainings)
            {
                GroupedTrainingList = AgentHandler.GetGroupedTrainingEventsList(trainingList);
            }

            // Once the main list has events, an empty state can only come from a later month or
            // day view, so the text switches to the message about the selected date.
            EmptyTrainingDataText = HasTrainings ? EMPTY_DATA_TEXT_2 : EMPTY_DATA_TEXT_1;
            await Task.Delay(200);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            IsCardsLoading = false;
        }
    }

    public async Task FillNextTrainingRecordSet()
    {
        // Skips the call while the first load or another page load is running, which stops the
        // same page being fetched twice, and while the calendar holds a month, whose day view
        // stays.
        if (!hasMoreRecords || IsCardsLoading || IsLoading || trainingListForTheMonth != null) return;

        IsLoading = true;
        try
        {
            // Integer division gives the next page number from the rows already held: 40 rows give
            // 40 / 20 + 1 = 3.
            int pageIndex = (trainingList.Count / 20) + 1;
            List<TrainingEvent> responseRecordSet = await FetchTrainingList(currentFilters, pageIndex);

            if (responseRecordSet.HasValidItem(true))
            {
                trainingList.AddRange(responseRecordSet);
            }

            // The whole list is regrouped, not only the new page, so events from a new page join
            // groups that already exist.
            GroupedTrainingList = AgentHandler.GetGroupedTrainingEventsList(trainingList);
            await Task.Delay(500);
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// showLoading chooses which indicator to show, and the finally block clears both. Returns the
    /// days that have events, or an empty list on error. Example for the 17th of a 30-day month in
    /// a later month: StartDate is the 1st and EndDate the 30th.
    /// </summary>
    public async Task<List<string>> FillTrainingListForTheMonth(DateTime date, bool showLoading = false)
    {
        try
        {
            if (showLoading)
            {
                IsLoading = true;
            }
            else
            {
                IsCardsLoading = true;
            }

            // In the current month the range starts today, so past days of that month are not
            // fetched.
            bool isCurrentMonth = date.Month == DateTime.Today.Month && date.Year == DateTime.Today.Year;
            Filters filters = new Filters()
            {
                StartDate = isCurrentMonth ? DateTime.Today.ToString("yyyy-MM-dd") : date.AddDays(1 - date.Day).ToString("yyyy-MM-dd"),
                EndDate = date.AddDays(1 - date.Day).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd"),
            };

            // A single request of up to 100 rows; events past that are not loaded. Its new Filters
            // object leaves hasMoreRecords unchanged.
            trainingListForTheMonth = await FetchTrainingList(filters, 1, 100);
            HasTrainings = trainingListForTheMonth.HasValidItem();

            // Later these are matched against date.Day.ToString(), which gives "5" rather than
            // "05" for the fifth, so a day only matches if the service sends it in that form.
            trainingDayListForTheMonth = HasTrainings ? trainingListForTheMonth.Select(item => item.TrainingDay).Distinct().ToList() : new List<string>();
            if (HasTrainings)
            {
                List<TrainingEvent> filteredTrainingList = trainingListForTheMonth.Where(item => item.TrainingDay == trainingDayListForTheMonth[0]).ToList();
                GroupedTrainingList = new Dictionary<string, List<TrainingEvent>> { { "TRAININGS", filteredTrainingList } };
            }

            return trainingDayListForTheMonth;
        }
        catch (Exception ex)
        {
            Logger.LogError(ex);
            return new List<string>();
        }
        finally
        {
            IsCardsLoading = IsLoading = false;
        }
    }

    /// <summary>
    /// Works only on the cached month and compares only the day number, so it must follow
    /// FillTrainingListForTheMonth for the month that date belongs to.
    /// </summary>
    public void FillTrainingListForTheDate(DateTime date)
    {
        HasTrainings = trainingListForTheMonth.HasValidItem() && trainingDayListForTheMonth.Contains(date.Day.ToString());
        if (HasTrainings)
        {
            List<TrainingEvent> filteredTrainingList = trainingListForTheMonth.Where(item => item.TrainingDay == date.Day.ToString()).ToList();
            GroupedTrainingList = new Dictionary<string, List<TrainingEvent>> { { "TRAININGS", filteredTrainingList } };
        }
        else
        {
            // An empty dictionary clears the display instead of leaving the previous day's events
            // on screen.
            GroupedTrainingList = new Dictionary<string, List<TrainingEvent>>();
        }
    }

    /// <summary>
    /// Rebuilds the main view from trainingList, which is still held, and clears the month cache so
    /// paging works again.
    /// </summary>
    public void ResetToCompleteTrainingList()
    {
        GroupedTrainingList = AgentHandler.GetGroupedTrainingEventsList(trainingList);
        HasTrainings = trainingList.HasValidItem();
        trainingListForTheMonth = null;
    }

    /// <summary>
    /// Uses page 1 and 20 rows unless told otherwise. Returns null when either error check fails,
    /// otherwise the "TrainingList" entry of the result.
    /// </summary>
    private async Task<List<TrainingEvent>> FetchTrainingList(Filters filters, int pageIndex = 1, int rowCount = 20)
    {
        var serviceResponse = await AgentHandler.GetTrainingEventsList(filters, pageIndex, rowCount);

        bool isServiceSuccessful = HandleServiceCallErrors(serviceResponse);
        if (!isServiceSuccessful || !serviceResponse.IsSuccess)
        {
            return null;
        }

        if (filters == currentFilters)
        {
            // Only the exact string "TRUE" allows more pages; any other value, including a
            // different letter case, stops paging.
            hasMoreRecords = (string)serviceResponse.Result["HasMoreRecords"] == "TRUE";
        }
        return (List<TrainingEvent>)serviceResponse.Result["TrainingList"];
    }

    #endregion

    #region PUBLIC METHODS

    /// <summary>
    /// Opens the link in the in-app viewer, sets the registration flag on BusinessFacade and sends
    /// a "THINGS_TO_DO_UPDATE" message to any subscriber of the default messenger.
    /// </summary>
    public void RegisterForTraining(string url)
    {
        OpenInAppWebViewer(url);
        UserActivityLogHandler.LogUserActivity((int)UserActivityCodes.ViewTrainings);

        BusinessFacade.Instance.IsRegisteredForTraining = true;
        WeakReferenceMessenger.Default.Send(new StringValueChangedMessage("THINGS_TO_DO_UPDATE", "change"));
    }

    #endregion
}
