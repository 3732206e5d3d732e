// Stand-in for the agents' web services and the sign-in service. Start it with
//   dotnet run --project stubs/AgentServices -- --urls http://127.0.0.1:5080
// and the encryption key of the app in NORDAVO_ENCRYPTION_KEY.
using AgentServices;

AgentServicesHost.Build(args, Environment.GetEnvironmentVariable("NORDAVO_ENCRYPTION_KEY")).Run();
