/*
 * Maps each PageName to a page and keeps the app's single navigation stack consistent as pages are
 * pushed, popped and trimmed. NavigateTo is the entry point: GetView finds the page type so an
 * instance already on the stack can be detected, and NavigateToPage picks the view model whose
 * page PageLocator builds and Navigate<T> pushes. Stack calls run directly on the main thread or
 * are queued to it from other threads. Errors are logged rather than thrown, and IsBusy is raised
 * during each operation and cleared in its finally block.
 */
using System.Threading.Tasks;
using NordaVo.Models;
using NordaVo.Utilities;
using NordaVo.ViewModels;
using NordaVo.Views;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using System;
using System.Linq;
namespace NordaVo.Framework
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Cached from App.Navigation on first use; while it is still null, each access reads
        /// App.Navigation again.
        /// </summary>
        private INavigation navigation;
        private IPageLocator pageLocatorService;
        private IAppLogService logger;

        /// <summary>
        /// Set to true at the start and false in the finally block of every navigation method here,
        /// including the inner Navigate&lt;T&gt; call.
        /// </summary>
        public bool IsBusy { get; set; }

        /// <summary>
        /// Read to skip repeated navigation and to block going back from HOME; it is assigned from
        /// outside this class.
        /// </summary>
        public PageName CurrentPage { get; set; }

        public INavigation Navigation
        {
            get
            {
                return navigation ?? (navigation = App.Navigation);
            }
        }

        private IPageLocator PageLocatorService
        {
            get
            {
                return pageLocatorService ?? (pageLocatorService = DependencyProvider.Instance.GetInstance<IPageLocator>());
            }
        }

        private IAppLogService Logger
        {
            get
            {
                return logger ?? (logger = DependencyProvider.Instance.GetInstance<IAppLogService>());
            }
        }

        /// <summary>
        /// Brings a page to the top. If no instance of its type is on the stack, a new one is
        /// pushed. If the root is that type, the stack pops to the root and args are not used.
        /// Otherwise a fresh page is pushed and the old instance is dropped with everything above
        /// it.
        /// </summary>
        public async Task NavigateTo(PageName page, params object[] args)
        {
            IsBusy = true;

            try
            {
                // Asking again for the page already recorded as current does nothing, unless it is
                // asked for with arguments (another portal section, another web form); CurrentPage is
                // not changed in this class.
                if (page == CurrentPage && !args.HasValidItem(false))
                {
                    return;
                }

                await Task.Delay(5);
                var view = GetView(page);
                // Matches on the exact runtime type, so GetView must give the same view type that
                // PageLocator builds for the view model chosen in NavigateToPage.
                var existingPage = Navigation.NavigationStack.FirstOrDefault(item => item.GetType() == view);
                if (existingPage == null)
                {
                    await NavigateToPage(page, args);
                }
                else
                {
                    var existingPageIndex = Navigation.NavigationStack.ToList().IndexOf(existingPage);

                    if (existingPageIndex == 0)
                    {
                        await NavigateBackToRootView();
                    }
                    else
                    {
                        // Example: the stack is [Root, A, B, C] and B is asked for, so
                        // existingPageIndex is 2 and countBeforePush is 4. After the push it is
                        // [Root, A, B, C, B'] with count 5. The loop removes index 3 (C) and then
                        // index 2 (B), leaving [Root, A, B'].
                        var countBeforePush = Navigation.NavigationStack.Count;
                        await NavigateToPage(page, args);

                        // Counts down so removing an entry does not shift the indexes still to
                        // visit; Count - 2 skips the page just pushed. Nothing is removed unless
                        // the push has already landed on the stack.
                        if (Navigation.NavigationStack.Count > countBeforePush)
                        {
                            for (var i = Navigation.NavigationStack.Count - 2; i >= existingPageIndex; i--)
                            {
                                Navigation.RemovePage(Navigation.NavigationStack[i]);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures end up here and are not passed on, so callers cannot tell whether the
                // navigation failed.
                Logger.LogError(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Pops the top page without animation.
        /// </summary>
        public Task<Page> NavigateBack()
        {
            IsBusy = true;
            Task<Page>? returnValue = null;

            try
            {
                // On HOME nothing is popped and the result is null rather than a task, so callers
                // have to check it before awaiting.
                if (CurrentPage == PageName.HOME)
                {
                    return null;
                }

                // Off the main thread the pop is queued and the method returns before the queued
                // action runs.
                if (Helpers.IsMainThread())
                {
                    returnValue = Navigation.PopAsync(false);
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        returnValue = Navigation.PopAsync(false);
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
            }
            finally
            {
                IsBusy = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Pops everything above the root without animation, with the same main-thread handling as
        /// NavigateBack.
        /// </summary>
        public Task NavigateBackToRootView()
        {
            IsBusy = true;
            Task returnValue = null;

            try
            {
                if (Helpers.IsMainThread())
                {
                    returnValue = Navigation.PopToRootAsync(false);
                }
                else
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        returnValue = Navigation.PopToRootAsync(false);
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
            }
            finally
            {
                IsBusy = false;
            }

            return returnValue;
        }

        /// <summary>
        /// Makes the first LoginView on the stack the root by removing every page beneath it. Pages
        /// above it stay, and nothing changes if no LoginView is present.
        /// </summary>
        public void ResetRootView()
        {
            IsBusy = true;

            try
            {
                var existingPage = Navigation.NavigationStack.FirstOrDefault(item => item.GetType() == typeof(LoginView));
                if (existingPage == null)
                {
                    return;
                }

                // Counts down from the page just under the login page. Example: [P0, P1, Login, X]
                // starts at index 1, removes P1 and then P0, and leaves [Login, X].
                for (var i = Navigation.NavigationStack.ToList().IndexOf(existingPage) - 1; i >= 0; i--)
                {
                    Navigation.RemovePage(Navigation.NavigationStack[i]);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Gives only the view type used to look for an existing instance; the page itself is built
        /// elsewhere. Any PageName not listed maps to BaseView.
        /// </summary>
        private Type GetView(PageName pageName)
        {
            switch (pageName)
            {
                case PageName.CHANGE_PASSWORD:
                    return typeof(ChangePasswordView);

                case PageName.CLIENT_ACTIVITIES:
                    return typeof(ClientActivitiesView);

                case PageName.CLIENT_DETAILS:
                    return typeof(ClientDetailsView);

                case PageName.CLIENT_INFORMATION:
                    return typeof(ClientInformationView);

                case PageName.CLIENT_INTELLIGENCE:
                    return typeof(ClientIntelligenceView);

                case PageName.CLIENT_POLICY_DETAILS:
                    return typeof(ClientPolicyDetailsView);

                case PageName.COMMISSION_GROSS_DETAILS:
                    return typeof(CommissionGrossDetailsView);

                case PageName.COMMISSIONS:
                    return typeof(CommissionsView);

                case PageName.CONTACT_INFORMATION:
                    return typeof(ContactInformationView);

                case PageName.FORGOT_PASSWORD:
                    return typeof(ForgotPasswordView);

                case PageName.FORGOT_USERNAME:
                    return typeof(ForgotUserNameView);

                case PageName.HOME:
                    return typeof(HomeView);

                case PageName.INBOX_MESSAGES:
                    return typeof(InboxMessagesView);

                case PageName.INCENTIVE_DETAILS:
                    return typeof(IncentiveDetailsView);

                case PageName.INCENTIVES:
                    return typeof(IncentivesView);

                case PageName.LOGIN:
                    return typeof(LoginView);

                case PageName.MAILING_PREFERENCES:
                    return typeof(MailingPreferencesView);

                case PageName.NEW_BUSINESS:
                    return typeof(NewBusinessView);

                case PageName.NEW_BUSINESS_POLICY_DETAILS:
                    return typeof(NewBusinessPolicyDetailsView);

                case PageName.NEW_BUSINESS_REQUIREMENT_HISTORY:
                    return typeof(NewBusinessRequirementHistoryView);

                case PageName.PORTAL_CONTENT:
                    return typeof(PortalContentView);

                case PageName.PREFERENCES:
                    return typeof(PreferencesView);

                case PageName.PREVIEW_DOCUMENT:
                    return typeof(PreviewDocumentView);

                case PageName.RESET_PASSWORD:
                    return typeof(ResetPasswordView);

                case PageName.SERVICE_FORMS:
                    return typeof(ServiceFormsView);

                case PageName.SHOW_PDF:
                    return typeof(ShowPdfView);

                case PageName.SUPPORT:
                    return typeof(SupportView);

                case PageName.TRAINING:
                    return typeof(TrainingView);

                case PageName.TRANSFER_DETAILS:
                    return typeof(TransferDetailsView);

                case PageName.VIDEO_PLAYER:
                    return typeof(VideoPlayerView);

                case PageName.WEB_FORMS:
                    return typeof(WebFormsView);

                case PageName.WRITING_AGENTS_LIST:
                    return typeof(WritingAgentsListView);

                default:
                    return typeof(BaseView);
            }
        }

        /// <summary>
        /// Picks the view model for the page; PageLocator then finds the view from it. A PageName
        /// with no arm completes at once and pushes nothing.
        /// </summary>
        private async Task NavigateToPage(PageName pageName, params object[] args)
        {
            var task = pageName switch
            {
                PageName.CHANGE_PASSWORD => Navigate<ChangePasswordViewModel>(args),
                PageName.CLIENT_ACTIVITIES => Navigate<ClientActivitiesViewModel>(args),
                PageName.CLIENT_DETAILS => Navigate<ClientDetailsViewModel>(args),
                PageName.CLIENT_INFORMATION => Navigate<ClientInformationViewModel>(args),
                PageName.CLIENT_INTELLIGENCE => Navigate<ClientIntelligenceViewModel>(args),
                PageName.CLIENT_POLICY_DETAILS => Navigate<ClientPolicyDetailsViewModel>(args),
                PageName.COMMISSION_GROSS_DETAILS => Navigate<CommissionGrossDetailsViewModel>(args),
                PageName.COMMISSIONS => Navigate<CommissionsViewModel>(args),
                PageName.CONTACT_INFORMATION => Navigate<ContactInformationViewModel>(args),
                PageName.FORGOT_PASSWORD => Navigate<ForgotPasswordViewModel>(args),
                PageName.FORGOT_USERNAME => Navigate<ForgotUserNameViewModel>(args),
                PageName.HOME => Navigate<HomeViewModel>(args),
                PageName.INBOX_MESSAGES => Navigate<InboxMessagesViewModel>(args),
                PageName.INCENTIVE_DETAILS => Navigate<IncentiveDetailsViewModel>(args),
                PageName.INCENTIVES => Navigate<IncentivesViewModel>(args),
                PageName.LOGIN => Navigate<LoginViewModel>(args),
                PageName.MAILING_PREFERENCES => Navigate<MailingPreferencesViewModel>(args),
                PageName.NEW_BUSINESS => Navigate<NewBusinessViewModel>(args),
                PageName.NEW_BUSINESS_POLICY_DETAILS => Navigate<NewBusinessPolicyDetailsViewModel>(args),
                PageName.NEW_BUSINESS_REQUIREMENT_HISTORY => Navigate<NewBusinessRequirementHistoryViewModel>(args),
                PageName.PORTAL_CONTENT => Navigate<PortalContentViewModel>(args),
                PageName.PREFERENCES => Navigate<PreferencesViewModel>(args),
                PageName.PREVIEW_DOCUMENT => Navigate<PreviewDocumentViewModel>(args),
                PageName.RESET_PASSWORD => Navigate<ResetPasswordViewModel>(args),
                PageName.SERVICE_FORMS => Navigate<ServiceFormsViewModel>(args),
                PageName.SHOW_PDF => Navigate<ShowPdfViewModel>(args),
                PageName.SUPPORT => Navigate<SupportViewModel>(args),
                PageName.TRAINING => Navigate<TrainingViewModel>(args),
                PageName.TRANSFER_DETAILS => Navigate<TransferDetailsViewModel>(args),
                PageName.VIDEO_PLAYER => Navigate<VideoPlayerViewModel>(args),
                PageName.WEB_FORMS => Navigate<WebFormsViewModel>(args),
                PageName.WRITING_AGENTS_LIST => Navigate<WritingAgentsListViewModel>(args),
                _ => Task.Delay(0)
            };
            await task;
        }
        /// <summary>
        /// Builds the page for view model T with args and pushes it without animation, hiding the
        /// navigation bar first. When the page cannot be built, nothing is pushed.
        /// </summary>
        private Task Navigate<T>(params object[] args)
        {
            IsBusy = true;

            try
            {
                var page = PageLocatorService.ResolvePage(typeof(T), args);
                if (page == null)
                {
                    return Task.Delay(0);
                }

                NavigationPage.SetHasNavigationBar(page, false);

                if (Helpers.IsMainThread())
                {
                    return Navigation.PushAsync(page, false);
                }
                else
                {
                    // From another thread the push is only queued, and the completed task at the
                    // end is what the caller awaits.
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        Navigation.PushAsync(page, false);
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, true);
            }
            finally
            {
                IsBusy = false;
            }

            return Task.Delay(0);
        }
    }
}
