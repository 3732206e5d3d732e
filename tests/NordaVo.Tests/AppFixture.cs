using System.Net;
using System.Net.Sockets;
using AgentServices;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using NordaVo.Utilities;
using Xunit;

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

            AppSettings.ServicesAddress = address;
            AppSettings.HostAddresses["login.agents.example"] = address + "signin/";
            AppSettings.HostAddresses["svcs.agentportal.example/la/agentservices"] = address + "portal/";
            AppSettings.HostAddresses["agentblog.example"] = address + "blog/";
            AppSettings.EncryptionKey = EncryptionKey;
            DependencyProvider.Instance.Initialize(new ServiceCollection().RegisterAppServices().BuildServiceProvider());
        }

        public async Task DisposeAsync() => await services.DisposeAsync();
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
