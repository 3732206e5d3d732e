/*
 * Exercises the sign-in page and the pages it leads to: sign-in with a passcode, the error for a
 * wrong or empty password, username recovery, password reset and password change. Each test starts
 * the app afresh through the shared fixture and drives it with the UiHelpers methods, waiting on
 * view-model flags or on the current page between steps. Tests that change an agent's password in
 * the fixture's store set it back at the end. Later tests in the same collection therefore see the
 * starting password.
 */
using NordaVo.Business;
using NordaVo.Controls;
using NordaVo.Models;
using NordaVo.Utilities;
using NordaVo.ViewModels;
using NordaVo.Views;
using Xunit;
using static NordaVo.Tests.UiHelpers;

namespace NordaVo.Tests.Views
{
    /// <summary>
    /// The sign-in jobs, from the app's start on the sign-in page, through its entries and buttons.
    /// </summary>
    [Collection("App")]
    public class SignInTests
    {
        private readonly AppFixture fixture;

        public SignInTests(AppFixture fixture) => this.fixture = fixture;

        [Fact]
        public async Task SignInWithThePasscodeOpensTheHomePage()
        {
            var login = (LoginView)fixture.StartApp();
            var viewModel = (LoginViewModel)login.BindingContext;

            await AppFixture.SignIn(login, "JSMITH", "Agent#2024");
            // The first sign-in only opens the passcode popup, and tapping the popup itself closes
            // it again.
            await WaitUntil(() => viewModel.IsMFAPopupVisible);
            Tap(Find<MFAPopup>(login));
            Assert.False(viewModel.IsMFAPopupVisible);

            await AppFixture.SignIn(login, "JSMITH", "Agent#2024");
            // The second attempt also waits for the popup control to be visible, so the passcode
            // is not entered before the popup is shown.
            await WaitUntil(() => viewModel.IsMFAPopupVisible && Find<MFAPopup>(login).IsVisible);
            await fixture.EnterPasscode(Find<MFAPopup>(login), viewModel, "JSMITH");

            await WaitUntil(() => CurrentPage is HomeView);
            Assert.IsType<HomeViewModel>(CurrentPage.BindingContext);
            // After a successful sign-in, the view model's password field is cleared.
            Assert.Equal(string.Empty, viewModel.LoginPassword);
        }

        [Fact]
        public async Task AWrongPasswordShowsTheMessageAndAnEmptyFieldItsError()
        {
            var login = (LoginView)fixture.StartApp();
            var viewModel = (LoginViewModel)login.BindingContext;

            await AppFixture.SignIn(login, "JSMITH", "wrong");
            await WaitUntil(() => !string.IsNullOrEmpty(viewModel.ErrorText));
            // The message is compared word for word, so any change to its wording fails this test.
            Assert.Equal("The User ID or Password that you entered is incorrect. Please try logging in again.", viewModel.ErrorText);

            // An empty password is caught on the page: the password entry shows its own error, the
            // username entry shows none, and no passcode popup opens.
            await AppFixture.SignIn(login, "JSMITH", "");
            Assert.Equal("Please enter your password", login.FindByName<CustomEntry>("entryPassword").ErrorText);
            Assert.Equal(string.Empty, login.FindByName<CustomEntry>("entryUsername").ErrorText);
            Assert.False(viewModel.IsMFAPopupVisible);
        }

        [Fact]
        public async Task ForgotUserNameSendsTheUserNameToTheEmail()
        {
            var login = fixture.StartApp();
            TapButton(login, "Forgot Username?");
            await WaitUntil(() => CurrentPage is ForgotUserNameView);
            var page = CurrentPage;

            // The view model is cast only to BaseViewModel, because just the base popup properties
            // are read.
            var viewModel = (BaseViewModel)page.BindingContext;
            Type(page, "Last Name", "Smith");
            Type(page, "Email", "maria.williams@agents.example");
            // With the first email, the page's AlertPopup appears while the view model's
            // DisplayPopup stays false, and OK dismisses it.
            await TapWhenFree(Find<CustomButton>(page, button => button.Text == "Continue"), () => Find<AlertPopup>(page).IsVisible);
            Assert.False(viewModel.DisplayPopup);
            TapButton(page, "OK");

            // A second email on the same page brings up the view-model popup titled "Username
            // Retrieved" instead.
            Type(page, "Email", "john.smith@agents.example");
            TapButton(page, "Continue");
            await WaitUntil(() => viewModel.DisplayPopup);
            Assert.False(Find<AlertPopup>(page).IsVisible);
            Assert.Equal("Username Retrieved", viewModel.AlertTitle);
        }

        [Fact]
        public async Task ForgotPasswordResetsThePasswordAfterThePasscode()
        {
            // The password is set to a known value first, so the flow starts from the same state
            // whatever earlier tests did.
            fixture.Store.Agents["MWILLIAMS"].Password = "Manager#2024";
            var login = fixture.StartApp();
            TapButton(login, "Forgot Password?");
            await WaitUntil(() => CurrentPage is ForgotPasswordView);
            var page = CurrentPage;
            var viewModel = (BaseViewModel)page.BindingContext;

            Type(page, "Username", "MWILLIAMS");
            Type(page, "Email", "maria.williams@agents.example");
            // Continue opens the passcode popup, and the passcode is entered before the reset page
            // appears.
            await TapWhenFree(Find<CustomButton>(page, button => button.Text == "Continue"), () => viewModel.IsMFAPopupVisible);
            await fixture.EnterPasscode(Find<MFAPopup>(page), viewModel, "MWILLIAMS");

            await WaitUntil(() => CurrentPage is ResetPasswordView);
            var reset = CurrentPage;
            var resetViewModel = (BaseViewModel)reset.BindingContext;
            Type(reset, "New Password", "Renewed#2025");
            Type(reset, "Confirm New Password", "Renewed#2025");
            TapButton(reset, "Continue");

            await WaitUntil(() => resetViewModel.DisplayPopup);
            Assert.Equal("Password Changed", resetViewModel.AlertTitle);
            // Checks that the new password reached the store, then puts the original back for
            // later tests.
            Assert.Equal("Renewed#2025", fixture.Store.Agents["MWILLIAMS"].Password);
            fixture.Store.Agents["MWILLIAMS"].Password = "Manager#2024";
        }

        [Fact]
        public async Task ChangePasswordFromPreferencesChangesIt()
        {
            fixture.StartApp();
            // The password is set before authenticating, because sign-in goes straight through the
            // authentication manager and skips the sign-in page and its passcode popup.
            fixture.Store.Agents["JSMITH"].Password = "Agent#2024";
            await DependencyProvider.Instance.GetInstance<IAuthenticationManager>().Authenticate("JSMITH", "Agent#2024", null);
            var navigator = DependencyProvider.Instance.GetInstance<INavigationService>();
            await navigator.NavigateTo(PageName.Preferences);
            // Waits until navigation has finished before looking for the card on the new page.
            await WaitUntil(() => !navigator.IsBusy);
            await TapWhenFree(Find<NavigationCard>(CurrentPage, card => card.HeaderText == "Change Password"), () => CurrentPage is ChangePasswordView);
            var page = CurrentPage;
            var viewModel = (BaseViewModel)page.BindingContext;

            Type(page, "Current Password", "Agent#2024");
            Type(page, "New Password", "Changed#2025");
            Type(page, "Confirm New Password", "Changed#2025");
            // Success is shown by IsSuccessPopupVisible on this page rather than by DisplayPopup.
            await TapWhenFree(Find<CustomButton>(page, button => button.Text == "Continue"), () => viewModel.IsSuccessPopupVisible);
            // The store must hold the new password, and it is restored right after for the other
            // tests.
            Assert.Equal("Changed#2025", fixture.Store.Agents["JSMITH"].Password);
            fixture.Store.Agents["JSMITH"].Password = "Agent#2024";
        }
    }
}
