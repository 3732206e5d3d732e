// Does the phone's part: installs the platform stand-in, points the app at the services, starts the app and
// prints the page it shows.
using NordaVo.Platform;

string address = Environment.GetEnvironmentVariable("NORDAVO_SERVICES_ADDRESS") ?? "http://127.0.0.1:5080/";
string key = Environment.GetEnvironmentVariable("NORDAVO_ENCRYPTION_KEY") ?? "";

PlatformHost.Install(Path.Combine(Path.GetTempPath(), "nordavo-example"));
PlatformHost.UseServices(address, key);
Window window = PlatformHost.Start();

Page page = PlatformHost.UiThread.Invoke(() => window.Page is NavigationPage navigationPage ? navigationPage.CurrentPage : window.Page);
Console.WriteLine($"NordaVo started on {page.GetType().Name}, with the services at {address}");
