using System.Net;
using System.Net.Sockets;
using AgentServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using NordaVo.Platform;
using Xunit;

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
        /// Starts the app as example/ does and gives the page it opens on.
        /// </summary>
        public Page StartApp() => ((NavigationPage)PlatformHost.Start().Page).CurrentPage;

        public async Task DisposeAsync() => await services.DisposeAsync();
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
