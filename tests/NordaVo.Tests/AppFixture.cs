using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using AgentServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using NordaVo.Platform;
using NordaVo.Controls;
using NordaVo.ViewModels;
using NordaVo.Views;
using Xunit;
using static NordaVo.Tests.UiHelpers;

// Tests that start the app run one at a time: the app keeps static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NordaVo.Tests
{
    /// <summary>
    /// Starts the services stand-in on 127.0.0.1, over a copy of its seeded data that a test may change, and
    /// the app's services as the app registers them.
    /// </summary>
    public sealed class AppFixture : IAsyncLifetime
    {
        public const string EncryptionKey = "tests-key";

        private WebApplication services;

        public Store Store => services.Services.GetRequiredService<Store>();

        /// <summary>
        /// Gets the folder of the stand-in's data copy.
        /// </summary>
        public string DataFolder { get; } = Directory.CreateTempSubdirectory("nordavo-services").FullName;

        public async Task InitializeAsync()
        {
            UiHelpers.StartApp();
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Data")))
            {
                File.Copy(file, Path.Combine(DataFolder, Path.GetFileName(file)));
            }

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string address = $"http://127.0.0.1:{port}/";
            services = AgentServicesHost.Build(new[] { "--urls", address }, EncryptionKey, DataFolder);
            await services.StartAsync();

            PlatformHost.UseServices(address, EncryptionKey);
            PlatformHost.Start();
        }

        /// <summary>
        /// Seeds the stand-in's business again as its data file holds it, undoing what a test changed (requirements
        /// received, messages read or posted, an envelope unlocked), so that each test, whatever their order, starts from it.
        /// </summary>
        public void SeedBusinessAgain()
        {
            foreach (KeyValuePair<string, JsonNode> agent in Store.ReadData("business.json").AsObject().ToList())
            {
                Store.Business[agent.Key] = agent.Value.DeepClone();
            }
        }

        /// <summary>
        /// Starts the app as example/ does and gives the page it opens on.
        /// </summary>
        public Page StartApp() => ((NavigationPage)PlatformHost.Start().Page).CurrentPage;

        /// <summary>
        /// Starts the app and signs in on its sign-in page, with the passcode, to the home page, once its cards have
        /// loaded. What happens while the passcode is asked for, if anything, happens before it is entered.
        /// </summary>
        public async Task<HomeView> SignInToHome(string username, string password, Func<Task> beforePasscode = null)
        {
            Page login = StartApp();
            await SignIn(login, username, password);
            await WaitUntil(() => ((BaseViewModel)login.BindingContext).IsMFAPopupVisible);
            if (beforePasscode != null)
            {
                await beforePasscode();
            }

            var viewModel = (BaseViewModel)login.BindingContext;
            await EnterPasscode(Find<MFAPopup>(login), viewModel, username);
            await WaitUntil(() => App.Navigation.NavigationStack.OfType<HomeView>().Any() || !string.IsNullOrEmpty(viewModel.MfaErrorText));
            Assert.True(string.IsNullOrEmpty(viewModel.MfaErrorText), "The passcode was refused: " + viewModel.MfaErrorText);
            HomeView home = App.Navigation.NavigationStack.OfType<HomeView>().First();
            await WaitUntil(() => !((HomeViewModel)home.BindingContext).IsCardsLoading);
            return home;
        }

        public static async Task SignIn(Page login, string username, string password)
        {
            login.FindByName<CustomEntry>("entryUsername").EntryText = username;
            login.FindByName<CustomEntry>("entryPassword").EntryText = password;
            Tap(login.FindByName<View>("buttonLogin"));
            await WaitUntil(() => !((BaseViewModel)login.BindingContext).IsLoading);
        }

        /// <summary>
        /// Sends the passcode to the first contact, reads it where the services stand-in keeps it, types it
        /// into the passcode boxes and verifies it.
        /// </summary>
        public async Task EnterPasscode(MFAPopup popup, BaseViewModel viewModel, string username)
        {
            // The sign-in page prepares the passcode boxes 100 ms after the popup shows.
            await Task.Delay(200);
            TapButton(popup, "SEND PASSCODE");
            await WaitUntil(() => viewModel.IsPasscodeSent);

            string passcode = Store.Passcodes[username];
            var cells = popup.FindByName<PasscodeEntry>("passcodeEntry").FindByName<CustomListView>("entryCellList").Children.Cast<Grid>().ToList();
            for (int i = 0; i < passcode.Length; i++)
            {
                ((Entry)cells[i].Children[0]).Text = passcode[i].ToString();
            }

            TapButton(popup, "VERIFY");
        }

        public async Task DisposeAsync() => await services.DisposeAsync();
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
