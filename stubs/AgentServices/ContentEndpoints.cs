// Stand-in for the portal content service: the app-level content (upgrade and maintenance) and the
// user-level configuration, from the seeded data.
namespace AgentServices
{
    /// <summary>
    /// The portal content service's endpoints (under /portal).
    /// </summary>
    public static class ContentEndpoints
    {
        public static void Map(RouteGroupBuilder portal)
        {
            portal.MapGet("/enterprise/v1/getappcontent", (Store store) => Results.Json(store.ReadData("appcontent.json")));

            portal.MapGet("/enterprise/v1/getconfiguration", (HttpRequest request, Store store) =>
                store.SignedInAgent(request) == null ? Answers.Unauthorized() : Results.Json(store.ReadData("configuration.json")));
        }
    }
}
