// Stand-in for the agents' enterprise services: the agent profile and the device registration.
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The enterprise services' endpoints (app-agent-enterprise/v1).
    /// </summary>
    public static class EnterpriseEndpoints
    {
        public static void Map(WebApplication app)
        {
            RouteGroupBuilder enterprise = app.MapGroup("/app-agent-enterprise/v1");

            enterprise.MapGet("/agentprofileinfo", (HttpRequest request, Store store) =>
            {
                Agent agent = store.ActingAgent(request);
                return agent == null ? Answers.Unauthorized() : Results.Json(agent.Profile);
            });

            enterprise.MapPost("/registerdeviceforpush", async (HttpRequest request, Store store) =>
            {
                Agent agent = store.SignedInAgent(request);
                JsonNode body = await Store.ReadBody(request);
                if (agent == null)
                {
                    return Answers.Unauthorized();
                }

                if (string.IsNullOrWhiteSpace(body.Text("DeviceHandle")))
                {
                    return Answers.Error(400, "A device handle is required.");
                }

                store.Devices[agent.UserName] = body.Text("DeviceHandle");
                return Results.Json(true);
            });
        }
    }
}
