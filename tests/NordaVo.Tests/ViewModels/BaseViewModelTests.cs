/*
 * Checks shared view model behaviour through concrete view models: how a failed service response
 * is reported, how filter criteria are applied, counted, reset and cleared, and how the app
 * content file drives the upgrade and maintenance checks. The tests join the "App" collection and
 * so share one AppFixture. The last test rewrites the fixture's appcontent.json and the reported
 * app version, then writes both back in finally so later tests in the collection see the seeded
 * values.
 */
using System.Text.Json.Nodes;
using NordaVo.Models;
using NordaVo.Platform;
using NordaVo.Utilities;
using NordaVo.ViewModels;
using Xunit;

namespace NordaVo.Tests.ViewModels
{
    /// <summary>
    /// The rules of BaseViewModel that many jobs rest on.
    /// </summary>
    [Collection("App")]
    public class BaseViewModelTests
    {
        /// <summary>
        /// The shared fixture supplies the data folder whose appcontent.json the notice test
        /// rewrites.
        /// </summary>
        private readonly AppFixture app;

        public BaseViewModelTests(AppFixture app)
        {
            this.app = app;
        }

        [Fact]
        public void ServiceErrorsShowWhereAsked()
        {
            var viewModel = new ChangePasswordViewModel();
            var failed = new ServiceResponse<string> { ErrorMessage = "The current password you entered is incorrect." };

            // A successful response returns true and raises no popup.
            Assert.True(viewModel.HandleServiceCallErrors(new ServiceResponse<string> { IsSuccess = true }));
            Assert.False(viewModel.IsAlertPopupVisible);

            // The two flags choose where an error goes. With both false nothing is shown; with the
            // first true the message lands in ErrorText, and still no popup opens.
            Assert.False(viewModel.HandleServiceCallErrors(failed, false, false));
            Assert.False(viewModel.IsAlertPopupVisible);
            Assert.Null(viewModel.ErrorText);

            Assert.False(viewModel.HandleServiceCallErrors(failed, true, false));
            Assert.Equal(failed.ErrorMessage, viewModel.ErrorText);
            Assert.False(viewModel.IsAlertPopupVisible);

            // A failed response that carries no message of its own, handled with the default
            // flags, opens the alert with the generic apology.
            Assert.False(viewModel.HandleServiceCallErrors(new ServiceResponse<string>()));
            Assert.True(viewModel.IsAlertPopupVisible);
            Assert.Equal("We are sorry! Due to technical difficulties, we are unable to process your request at this time. Please try again later.", viewModel.AlertMessage);
        }

        [Fact]
        public void FilterCriteriaAreAppliedCountedResetAndCleared()
        {
            var viewModel = new ClientInformationViewModel
            {
                FilterCategoryList = new List<FilterCategory> { new() { CategoryTitle = "CLIENT TYPE", CategoryItemsList = new List<ItemCell> { new("Individual Owner"), new("Corporate Owner") } } }
            };

            // Compact and dashed date strings both become the filter's display form, and empty
            // input gives empty text.
            Assert.Equal("05 Mar, 2024", viewModel.UpdateFilterDate("20240305"));
            Assert.Equal("05 Mar, 2024", viewModel.UpdateFilterDate("2024-03-05"));
            Assert.Equal(string.Empty, viewModel.UpdateFilterDate(""));
            Assert.Equal(new DateTime(2024, 3, 5), "05 Mar, 2024".ToDate());

            // One start date plus one selected category item count as two criteria once applied.
            viewModel.FilterStartDate = "05 Mar, 2024";
            viewModel.FilterCategoryList[0].CategoryItemsList[1].IsSelected = true;
            viewModel.ApplyFilterCriteria();
            Assert.True(viewModel.IsFilterApplied);
            Assert.Equal(2, viewModel.FilterCount);

            viewModel.FilterStartDate = "01 Jan, 2020";
            viewModel.FilterRangeMin = "100";
            viewModel.FilterCategoryList[0].CategoryItemsList[1].IsSelected = false;
            // Reset goes back to the last applied state, not to empty. The start date, the range
            // minimum and the selection revert to what ApplyFilterCriteria saw, and the range was
            // unset then.
            viewModel.ResetFilters();
            Assert.Equal("05 Mar, 2024", viewModel.FilterStartDate);
            Assert.Equal(string.Empty, viewModel.FilterRangeMin ?? string.Empty);
            Assert.True(viewModel.FilterCategoryList[0].CategoryItemsList[1].IsSelected);

            // Clearing drops every selection, so applying afterwards leaves no filter active.
            viewModel.ClearAllFilters();
            viewModel.ApplyFilterCriteria();
            Assert.False(viewModel.IsFilterApplied);
            Assert.DoesNotContain(viewModel.FilterCategoryList[0].CategoryItemsList, item => item.IsSelected);
        }

        [Fact]
        public async Task UpgradeAndMaintenanceNoticesFollowTheAppContent()
        {
            var viewModel = new LoginViewModel();
            string appContent = Path.Combine(app.DataFolder, "appcontent.json");
            // The seeded text is read before any change, so finally can restore it even if an
            // assertion fails midway.
            string seeded = File.ReadAllText(appContent);
            try
            {
                // With the seeded content, neither an upgrade nor maintenance is reported.
                Assert.False(await viewModel.CheckForAppUpgrade());
                await viewModel.CheckForAppMaintenance();
                Assert.False(viewModel.AppUnderMaintenance);

                var content = JsonNode.Parse(seeded);
                // Against the installed 1.9, the store's 1.10 counts as newer. The comparison goes
                // by version parts (10 after 9), not by decimal value.
                content["AppUpdate"]["AppStoreVersion"] = "1.10";
                // A mandatory flag of "1" makes the upgrade unskippable, which CanSkipAppUpgrade
                // reflects below.
                content["AppUpdate"]["IsMandatory"] = "1";
                content["AppMaintenance"]["AlertText"] = "Scheduled maintenance until 6 PM.";
                // A window from an hour ago to an hour ahead puts the current time inside the
                // maintenance period.
                content["AppMaintenance"]["StartDate"] = DateTime.Now.AddHours(-1).ToString("o");
                content["AppMaintenance"]["EndDate"] = DateTime.Now.AddHours(1).ToString("o");
                File.WriteAllText(appContent, content.ToJsonString());
                PlatformHost.Info.VersionString = "1.9";

                Assert.True(await viewModel.CheckForAppUpgrade());
                Assert.False(viewModel.CanSkipAppUpgrade);
                await viewModel.CheckForAppMaintenance();
                Assert.True(viewModel.AppUnderMaintenance);
                Assert.Equal("Scheduled maintenance until 6 PM.", viewModel.AppMaintenanceInfo.AlertText);
            }
            finally
            {
                File.WriteAllText(appContent, seeded);
                PlatformHost.Info.VersionString = "1.0";
            }
        }
    }
}
