/*
 * Calendar tab of the commissions view: it loads the company list once and then, for a chosen
 * month, fetches that company's calendar of cut-off and pay dates. FillCalendarTab must succeed
 * first, since it sets SelectedCompany, which FillCommissionCalendarData sends to
 * CommissionsHandler. The calendar call stores the month's entries in commissionCalenderData and,
 * while the current month is shown, works out the next cut-off and pay dates. From the 25th on,
 * when no cut-off date is left, it looks into next month instead.
 */
using NordaVo.Models;
using NordaVo.Utilities;
namespace NordaVo.ViewModels
{
    public partial class CommissionsViewModel : BaseViewModel
    {
        /// <summary>
        /// Loads the company list once; returns false if it is already loaded or loading, or no
        /// company came, so the caller knows whether to fetch calendar data.
        /// </summary>
        public async Task<bool> FillCalendarTab()
        {
            if (IsCalendarLoading || isCalendarTabLoaded)
                return false;

            try
            {
                IsLoading = IsCalendarLoading = Animate = true;

                await GetCommissionCalendarCompanyList();

                // Without companies the tab is not marked loaded, so the next visit tries again.
                if (!CalendarCompanyList.HasValidItem())
                {
                    IsLoading = IsCalendarLoading = Animate = false;
                    return false;
                }

                // On success the loading flags stay set; FillCommissionCalendarData clears them in
                // its finally block.
                isCalendarTabLoaded = true;

                return true;
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
                return false;
            }
        }

        private async Task GetCommissionCalendarCompanyList()
        {
            var response = await CommissionsHandler.GetCommissionCalendarCompanyList();

            if (!HandleServiceCallErrors(response))
            {
                return;
            }

            if (!response.Result.CompanyList.HasValidItem(false))
            {
                return;
            }

            CalendarCompanyList = response.Result.CompanyList;
            // The first company becomes the default selection for calendar requests.
            SelectedCompany = response.Result.CompanyList[0];
        }

        public async Task FillCommissionCalendarData(DateTime currentDate, bool isIgnoreUpdate = false)
        {
            try
            {
                IsLoading = IsCalendarLoading = Animate = true;

                // Month and year are sent as plain number text, so March goes as "3".
                var response = await CommissionsHandler.GetCommissionCalendarData(SelectedCompany, currentDate.Month.ToString(), currentDate.Year.ToString());

                if (!HandleServiceCallErrors(response))
                {
                    return;
                }

                if (!response.Result.CommissionCalenders.HasValidItem(false))
                {
                    // A month with no calendar has no days of the company to mark.
                    if (!isIgnoreUpdate)
                    {
                        commissionCalenderData = null;
                    }

                    return;
                }

                // With isIgnoreUpdate the stored calendar stays unchanged, and this response only
                // feeds the next-date calculation.
                if (!isIgnoreUpdate)
                {
                    commissionCalenderData = response.Result.CommissionCalenders;

                    // Next dates are worked out only while the current month is shown.
                    if (currentDate.Month != DateTime.Now.Month)
                        return;
                }

                var commissionCutOffDateList = response.Result.CommissionCalenders.Select(p => p.CommissionCutOffDate);

                if (commissionCutOffDateList.HasValidItem(false))
                {
                    // NextCutOffDate is the first cut-off on or after today; the code treats
                    // DateTime.MinValue as none found.
                    NextCutOffDate = commissionCutOffDateList.FirstOrDefault(p => p.ToDate().Date >= DateTime.Now.Date).ToDate();

                    if (NextCutOffDate == DateTime.MinValue && DateTime.Now.Day >= 25)
                    {
                        if (currentDate.Month == DateTime.Now.Month && currentDate.Year == DateTime.Now.Year)
                        {
                            // From the 25th, with no cut-off left this month, the first of next
                            // month is fetched with isIgnoreUpdate set, so the shown calendar
                            // keeps this month while the nested call sets the next dates and their
                            // strings.
                            await FillCommissionCalendarData(new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1).AddMonths(1), true);
                            return;
                        }
                    }

                    NextCutOffDateString = NextCutOffDate.ToDateString("MMM dd, yyyy");
                }

                // Pay dates are first taken from the stored calendar, which in the nested call
                // still holds the shown month.
                var commissionCalenderList = commissionCalenderData.Select(p => p.CommissionPayDate);

                if (commissionCalenderList.HasValidItem(false))
                {
                    NextPayDate = commissionCalenderList.FirstOrDefault(p => p.ToDate().Date >= DateTime.Now.Date).ToDate();

                    // Only in that nested next-month call, when no stored pay date remains, are
                    // the response's next-month pay dates used instead.
                    if (NextPayDate == DateTime.MinValue && DateTime.Now.Day >= 25 && currentDate.Month == DateTime.Now.AddMonths(1).Month && currentDate.Year == DateTime.Now.AddMonths(1).Year && isIgnoreUpdate)
                    {
                        commissionCalenderList = response.Result.CommissionCalenders.Select(p => p.CommissionPayDate);

                        NextPayDate = commissionCalenderList.FirstOrDefault(p => p.ToDate().Date >= DateTime.Now.Date).ToDate();
                    }

                    NextPayDateString = NextPayDate.ToDateString("MMM dd, yyyy");
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex);
            }
            finally
            {
                IsLoading = IsCalendarLoading = Animate = false;
            }
        }
    }
}
