/*
 * Statement tab of the commissions view: a paged list of commission statement items with a date
 * filter and a product filter built from the statement company list. FillStatementTab loads the
 * first page once and builds the filter screen only when rows came back.
 * FillNextStatementRecordSet adds pages until the list reaches statementRecordCount. Applying
 * filters checks the dates, turns the chosen products and dates into CurrentFilters and reloads,
 * and every fetch sends CurrentFilters.
 */
using System.Collections.ObjectModel;
using NordaVo.Models;
using NordaVo.Utilities;
namespace NordaVo.ViewModels
{
    public partial class CommissionsViewModel : BaseViewModel
    {
        public async Task<bool> FillStatementTab()
        {
            // Returns false while a load runs or after the tab has loaded, so the statement is
            // fetched only once this way.
            if (IsStatementLoading || isStatementTabLoaded)
                return false;

            try
            {
                IsStatementLoading = Animate = true;

                bool hasRecords = await FillCommissionStatement();

                // Without records the filter screen is not built and is marked not applicable.
                IsFilterNotApplicable = !hasRecords;

                if (hasRecords)
                    await SetupStatementFilterScreen();

                // The tab counts as loaded even when the statement came back empty, unlike the
                // calendar tab.
                isStatementTabLoaded = true;

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
            finally
            {
                IsStatementLoading = Animate = false;
            }
        }

        private async Task<bool> FillCommissionStatement()
        {
            try
            {
                var statementItemsList = await FetchCommissionStatement();

                // If the fetch throws, the list is left unchanged and the earlier HasStatement is
                // returned.
                HasStatement = statementItemsList.Any();
                CommissionStatement = new ObservableCollection<CommissionStatementItem>(statementItemsList);
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsCardsLoading = Animate = false;
            }

            return HasStatement;
        }

        public async Task FillNextStatementRecordSet()
        {
            // Returns when the list is empty, already holds statementRecordCount rows, or a load
            // is in progress.
            if (!CommissionStatement.HasValidItem(false) || CommissionStatement.Count == statementRecordCount || IsLoading)
                return;

            IsLoading = true;

            try
            {
                List<CommissionStatementItem> currentRecordSet = CommissionStatement.ToList();

                // The same 20-rows-per-page assumption applies: with 20 rows loaded, page 2 is
                // requested.
                int pageIndex = ((currentRecordSet.Count / 20) + 1);

                List<CommissionStatementItem> nextRecordSet = await FetchCommissionStatement(pageIndex);

                if (nextRecordSet.HasValidItem(true))
                    currentRecordSet.AddRange(nextRecordSet);

                // A new collection is assigned so the property setter raises a change for the
                // whole list.
                CommissionStatement = new ObservableCollection<CommissionStatementItem>(currentRecordSet);

                // IsLoading stays set for another half second, so calls made in that window return
                // at the guard.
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

        private async Task<List<CommissionStatementItem>> FetchCommissionStatement(int pageIndex = 1)
        {
            var statementResponse = await CommissionsHandler.GetCommissionStatement(CurrentFilters, pageIndex);

            // An error or an empty page yields an empty list and leaves statementRecordCount
            // unchanged; both error-handling flags are true only for the first page.
            if (!HandleServiceCallErrors(statementResponse, pageIndex == 1, pageIndex == 1) || !statementResponse.Result.CommissionStatements.HasValidItem(false))
            {
                return new();
            }

            // Server total used by the paging guard to know when every record is loaded.
            statementRecordCount = statementResponse.Result.CountOfRecords;

            return statementResponse.Result.CommissionStatements;
        }

        private async Task SetupStatementFilterScreen()
        {
            FilterType = "statement";

            DateFilterTitle = "DATE RANGE";
            IsDateFilterAvailable = true;

            var companiesList = await CommissionsHandler.GetCommissionsStatementCompanyList();

            // The product filter is one category titled PRODUCT; FillFilterItems looks it up by
            // that exact title, so the two must match.
            FilterCategoryList = new()
            {
                new FilterCategory() { CategoryTitle = "PRODUCT", CategoryItemsList = companiesList }
            };

            SetInitialFilterValues(true);
        }

        protected override async Task ExecuteApplyFilterCommand(object obj)
        {
            try
            {
                // CLEAR is handled first, so the date check below sees the cleared fields.
                if ((obj as string) == "CLEAR")
                    ClearAllFilters();

                AnalyticsHelper.LogEventsToGoogleAnalytics("Commissions", "ExecuteApplyFilterCommand", "Apply filter tapped");
                IsFilterDateErrorVisible = false;

                // A blank date becomes DateTime.MinValue, meaning no bound, and only two set dates
                // in the wrong order raise the error.
                DateTime startDate = string.IsNullOrWhiteSpace(FilterStartDate) ? DateTime.MinValue : FilterStartDate.ToDate();
                DateTime endDate = string.IsNullOrWhiteSpace(FilterEndDate) ? DateTime.MinValue : FilterEndDate.ToDate();

                if (startDate != DateTime.MinValue && endDate != DateTime.MinValue && startDate > endDate)
                {
                    IsFilterDateErrorVisible = true;
                    return;
                }

                ApplyFilterCriteria();

                IsStatementLoading = Animate = true;

                FillFilterItems(startDate, endDate);

                // Refresh Commission Statements List
                await FillCommissionStatement();
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                Navigator.IsBusy = IsStatementLoading = Animate = false;
            }
        }

        private void FillFilterItems(DateTime startDate, DateTime endDate)
        {
            // The selected items of the PRODUCT category become the category filter, sent by their
            // Text.
            var selectedCompanies = FilterCategoryList.FirstOrDefault(item => item.CategoryTitle == "PRODUCT").CategoryItemsList.Where(item => item.IsSelected);

            // Dates go as yyyyMMdd or empty when unset; unlike the gross details filter, no search
            // terms or amount bounds are set here.
            CurrentFilters = new Filters()
            {
                CategoryFilter = selectedCompanies.Select(item => item.Text).ToList(),
                StartDate = startDate != DateTime.MinValue ? startDate.ToString("yyyyMMdd") : string.Empty,
                EndDate = endDate != DateTime.MinValue ? endDate.ToString("yyyyMMdd") : string.Empty,
            };
        }
    }
}
