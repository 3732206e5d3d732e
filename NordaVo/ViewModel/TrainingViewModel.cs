/*
 * Loads upcoming training events and switches between a paged, grouped full list and a calendar
 * view of one month. Init fetches the first page from today onward into trainingList under
 * currentFilters. FillNextTrainingRecordSet appends pages of 20 while the service reports more
 * records. FillTrainingListForTheMonth fetches up to 100 events of one month into a separate list
 * and returns their distinct days, which FillTrainingListForTheDate then filters locally.
 * ResetToCompleteTrainingList rebuilds the grouped view from trainingList and drops the month,
 * which lets paging run again.
 */
using NordaVo.Business;
using NordaVo.Model;
using NordaVo.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace NordaVo.ViewModel
{
    public class TrainingViewModel : BaseViewModel
    {
        #region Private Members

        /// <summary>
        /// Set only by fetches made with the currentFilters instance, so month fetches never change
        /// whether the full list can page further.
        /// </summary>
        private bool hasMoreRecords;
        private Filters currentFilters = null;
        private List<TrainingEvent> trainingList;
        /// <summary>
        /// Non-null means the calendar view is active. FillNextTrainingRecordSet refuses to page
        /// while it is set, and ResetToCompleteTrainingList clears it.
        /// </summary>
        private List<TrainingEvent> trainingListForTheMonth;
        /// <summary>
        /// Days are compared with date.Day.ToString(), so the 5th of a month matches the string
        /// "5".
        /// </summary>
        private List<string> trainingDayListForTheMonth;
        /// <summary>
        /// Shown when the first load finds nothing at all. The second text is chosen whenever
        /// trainings exist, so any later empty state is blamed on the selected date.
        /// </summary>
        private const string EMPTY_DATA_TEXT_1 = "No training available.";
        private const string EMPTY_DATA_TEXT_2 = "No training available for the selected date.";

        #endregion

        #region Public Members

        /// <summary>
        /// Holds the AgentHandler grouping for the full list, a single "TRAININGS" group in
        /// calendar mode, or an empty dictionary for a date with no events.
        /// </summary>
        private Dictionary<string, List<TrainingEvent>> groupedTrainingList;
        public Dictionary<string, List<TrainingEvent>> GroupedTrainingList
        {
            get => this.groupedTrainingList;
            set => this.SetProperty(ref this.groupedTrainingList, value, nameof(GroupedTrainingList));
        }

        private bool hasTrainings;
        public bool HasTrainings
        {
            get => this.hasTrainings;
            set => this.SetProperty(ref this.hasTrainings, value, nameof(HasTrainings));
        }

        private string emptyTrainingDataText;
        public string EmptyTrainingDataText
        {
            get => this.emptyTrainingDataText;
            set => this.SetProperty(ref this.emptyTrainingDataText, value, nameof(EmptyTrainingDataText));
        }

        /// <summary>
        /// Callers cannot await this async void method. The activity is logged only after
        /// FillTrainingList returns, and that method catches its own exceptions.
        /// </summary>
        public override async void Init(params object[] args)
        {
            base.Init(args);

            PageTitle = "Webinars";
            HasBackNavigation = HasRightNavigationIcon = true;
            RightNavigationIconSource = "CalendarIcon";

            await FillTrainingList();

            UserActivityLogHandler.LogUserActivity((int)UserActivity.TRAINING_AVAILABLE);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            Navigator.CurrentPage = PageName.TRAINING_LIST;

            AnalyticsService.LogScreenToGoogleAnalytics("Webinars");
        }

        #endregion

        #region Public Methods

        private async Task FillTrainingList()
        {
            IsCardsLoading = true;

            try
            {
                // This instance is kept, and FetchTrainingList compares filters by reference to
                // recognise first-page and paging fetches.
                currentFilters = new Filters() { StartDate = DateTime.Today.ToString("yyyy-MM-dd") };
                trainingList = await FetchTrainingList(currentFilters);
                HasTrainings = trainingList.HasValidItem();
                if (HasTrainings)
                    GroupedTrainingList = AgentHandler.GetGroupedTrainingEventsList(trainingList);
                // The empty-state text is fixed here once, from the result of the first load.
                EmptyTrainingDataText = HasTrainings ? EMPTY_DATA_TEXT_2 : EMPTY_DATA_TEXT_1;

                await Task.Delay(200);   //Wait for view rendering
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsCardsLoading = false;
            }
        }

        public async Task FillNextTrainingRecordSet()
        {
            // IsCardsLoading blocks paging while the first page or a month is loading, and a
            // month held for the calendar keeps its day view from being replaced.
            if (!this.hasMoreRecords || IsCardsLoading || IsLoading || trainingListForTheMonth != null)
                return;

            IsLoading = true;

            try
            {
                // Derives the next page from the rows already held at 20 per page. For example, 40
                // loaded rows give 40 / 20 + 1 = page 3.
                int pageIndex = (trainingList.Count / 20) + 1;

                var resultsList = await FetchTrainingList(currentFilters, pageIndex);
                // The grouping is rebuilt even when the page added nothing, so the view always
                // reflects trainingList.
                if (resultsList.HasValidItem(true))
                    trainingList.AddRange(resultsList);

                GroupedTrainingList = AgentHandler.GetGroupedTrainingEventsList(trainingList);

                await Task.Delay(500);   //Wait for view rendering
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                IsLoading = false;
            }
        }

        public async Task<List<string>> FillTrainingListForTheMonth(DateTime date, bool showLoading = false)
        {
            try
            {
                if (showLoading)
                    IsLoading = true;
                else
                    IsCardsLoading = true;

                // In the current month the range starts today so past events are left out. Other
                // months start on their first day.
                bool isCurrentMonth = date.Month == DateTime.Today.Month && date.Year == DateTime.Today.Year;
                // Example for the 17th of a 30-day month: adding 1 - 17 = -16 days gives the 1st,
                // and adding one month then minus one day gives the 30th.
                Filters filters = new Filters()
                {
                    StartDate = isCurrentMonth ? DateTime.Today.ToString("yyyy-MM-dd") : date.AddDays(1 - date.Day).ToString("yyyy-MM-dd"),
                    EndDate = date.AddDays(1 - date.Day).AddMonths(1).AddDays(-1).ToString("yyyy-MM-dd")
                };

                // Takes a single page of up to 100 rows. The new filters object leaves
                // hasMoreRecords untouched.
                trainingListForTheMonth = await FetchTrainingList(filters, 1, 100);
                HasTrainings = trainingListForTheMonth.HasValidItem();
                // Distinct keeps first-seen order, so index 0 is the day of the first event in the
                // service's order.
                trainingDayListForTheMonth = HasTrainings ? trainingListForTheMonth.Select(item => item.TrainingDay).Distinct().ToList() : new List<string>();
                if (HasTrainings)
                {
                    // Until a date is picked, the view shows the events of that first day.
                    var trainingsForFiestList = trainingListForTheMonth.Where(item => item.TrainingDay == trainingDayListForTheMonth[0]).ToList();
                    GroupedTrainingList = new Dictionary<string, List<TrainingEvent>>() { { "TRAININGS", trainingsForFiestList } };
                }

                // The day list goes back to the calendar for marking. On an exception an empty
                // list is returned instead.
                return trainingDayListForTheMonth;
            }
            catch (Exception)
            {
                return new List<string>();
            }
            finally
            {
                // Both flags are cleared whichever one was set, including on the exception path.
                IsCardsLoading = IsLoading = false;
            }
        }

        /// <summary>
        /// Works only on the month held by FillTrainingListForTheMonth. Only date.Day is compared,
        /// so the date must fall in that month.
        /// </summary>
        public void FillTrainingListForTheDate(DateTime date)
        {
            HasTrainings = trainingListForTheMonth.HasValidItem() && trainingDayListForTheMonth.Contains(date.Day.ToString());
            if (HasTrainings)
            {
                var trainingsForTheDateList = trainingListForTheMonth.Where(item => item.TrainingDay == date.Day.ToString()).ToList();
                GroupedTrainingList = new Dictionary<string, List<TrainingEvent>>() { { "TRAININGS", trainingsForTheDateList } };
            }
            else
            {
                GroupedTrainingList = new Dictionary<string, List<TrainingEvent>>();
            }
        }

        /// <summary>
        /// Restores the full list without a service call. Nulling the month list re-enables
        /// FillNextTrainingRecordSet.
        /// </summary>
        public void ResetToCompleteTrainingList()
        {
            GroupedTrainingList = AgentHandler.GetGroupedTrainingEventsList(trainingList);
            HasTrainings = trainingList.HasValidItem();
            trainingListForTheMonth = null;
        }

        /// <summary>
        /// Returns null when the service call reports an error or is not successful. Otherwise it
        /// returns the TrainingList entry of the result.
        /// </summary>
        private async Task<List<TrainingEvent>> FetchTrainingList(Filters filters, int pageIndex = 1, int rowCount = 20)
        {
            var response = await AgentHandler.GetTrainingEventsList(filters, pageIndex, rowCount);

            if (!HandleServiceCallErrors(response, false, false) || !response.IsSuccess)
                return null;

            // Any value other than exactly "TRUE" stops further paging; a month fetch leaves it.
            if (filters == currentFilters)
                this.hasMoreRecords = (string)response.Result["HasMoreRecords"] == "TRUE";
            return (List<TrainingEvent>)response.Result["TrainingList"];
        }

        /// <summary>
        /// After opening the link, it marks the agent as registered and sends "THINGS_TO_DO_UPDATE"
        /// so subscribers can refresh.
        /// </summary>
        public void RegisterForTraining(string url)
        {
            OpenInAppWebViewer(url);
            UserActivityLogHandler.LogUserActivity((int)UserActivity.TRAINING_AVAILABLE);
            BusinessFacade.Instance.IsRegisteredForTraining = true;
            MessagingCenter.Send(this, "THINGS_TO_DO_UPDATE");
        }

        #endregion
    }
}
