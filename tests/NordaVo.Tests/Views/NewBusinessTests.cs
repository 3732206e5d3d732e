/*
 * Drives the app from a signed-in home page into the new-business view by two routes: calling the
 * home view model's quick-filter method directly, and tapping a tile in the transfers widget. Each
 * test then takes the new page's view model and waits for its lists to fill before asserting. A
 * second test follows one transfer on to its details page. Both tests share the "App" collection
 * fixture, so they run one after another against a single app instance.
 */
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.ViewModels;
using NordaVo.Views;
using Xunit;
using static NordaVo.Tests.UiHelpers;

namespace NordaVo.Tests.Views
{
    /// <summary>
    /// New business and transfers from the home page's quick filters, as the services stand-in filters the
    /// seeded policies and transfers.
    /// </summary>
    [Collection("App")]
    public class NewBusinessTests
    {
        private readonly AppFixture fixture;

        public NewBusinessTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task AQuickFilterFromHomeListsItsPoliciesAndASearchFindsOne()
        {
            var home = (HomeViewModel)(await fixture.SignInToHome("JSMITH", "Agent#2024")).BindingContext;
            // The second argument is the condition that must hold afterwards, here that the
            // new-business page is the current page.
            await ActWhenFree(() => home.ApplyNBQuickFilter("Pending Requirements"), () => CurrentPage is NewBusinessView);
            var newBusiness = (NewBusinessViewModel)CurrentPage.BindingContext;
            // Both the list count and the loading flag are awaited, so the assertions do not run
            // while cards are still loading.
            await WaitUntil(() => newBusiness.NBPolicySummaryList?.Count == 2 && !newBusiness.IsCardsLoading);

            // Assert.Equal compares the sequences in order, so the expected policy numbers must
            // match the list's order.
            Assert.Equal(new[] { "A8000202", "L7000101" }, newBusiness.NBPolicySummaryList.Select(policy => policy.PolicyNumber));
            List<ItemCell> found = await newBusiness.GetSearchResults("Evans");
            Assert.Equal(new[] { "Carla Evans" }, found.Select(cell => cell.Text));
        }

        [Fact]
        public async Task TheTransfersTabListsTheTransfersAndTheirOriginsAndOneLeadsToItsDetails()
        {
            HomeView page = await fixture.SignInToHome("JSMITH", "Agent#2024");
            var tiles = Find<TransfersWidget>(page).FindByName<CustomListView>("trQuickFilters");
            // First throws if no tile has this title, and the cast assumes every child is bound to
            // a QuickFilterInfo.
            View tile = tiles.Children.Cast<View>().First(item => ((QuickFilterInfo)item.BindingContext).FilterTitle == "All Pending Transfers");
            await TapWhenFree(tile, () => CurrentPage is NewBusinessView);
            var newBusiness = (NewBusinessViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => newBusiness.TransferOriginList?.Count == 2 && newBusiness.TransferList?.Count > 0 && !newBusiness.IsCardsLoading);

            Assert.Equal(2, newBusiness.TotalTransfers);
            // Assert.Single fails unless the transfer list holds exactly one entry, even though
            // the total counted is 2.
            TransferInfo transfer = Assert.Single(newBusiness.TransferList);
            Assert.Equal("Fabrikam Life", transfer.ReplacedCompany);

            await ActWhenFree(() => newBusiness.NavigateToTransferDetails(transfer), () => CurrentPage is TransferDetailsView);
            var details = (TransferDetailsViewModel)CurrentPage.BindingContext;
            await WaitUntil(() => details.TransferCompanyList?.Count > 0);
            // Every company row on the details page must carry the same policy number.
            Assert.All(details.TransferCompanyList, company => Assert.Equal("A8000202", company.PolicyNumber));
            Assert.Equal(("Williams Agency G500", "John Smith"), (details.TransferDetailsDict["Agent information"]["Agency"], details.TransferDetailsDict["Agent information"]["Agent"]));
            // Each key name maps in order to its expected value: "Product" to the product name,
            // "AAP" to "50000" and "LOB" to "Annuity".
            Assert.Equal(new[] { "Fixed Indexed Annuity", "50000", "Annuity" }, new[] { "Product", "AAP", "LOB" }.Select(name => details.TransferDetailsDict["Product Details"][name]));
        }
    }
}
