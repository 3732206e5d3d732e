// Stand-in for the user activity log service: the events, the activities the app sends, and which of
// them an agent did.
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The user activity log's endpoints (app-agent-appservice/v1/useractivity).
    /// </summary>
    public static class UserActivityEndpoints
    {
        public static void Map(WebApplication app)
        {
            RouteGroupBuilder activity = app.MapGroup("/app-agent-appservice/v1/useractivity");

            activity.MapGet("/events", (Store store) => Results.Json(new { LstEvents = store.ReadData("useractivityevents.json") }));

            activity.MapPost("/adduseractivity", async (HttpRequest request, Store store) =>
            {
                Agent agent = store.SignedInAgent(request);
                JsonNode body = await Store.ReadBody(request);
                if (agent == null)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> activities = store.Activities.GetOrAdd(agent.UserName, _ => new List<JsonObject>());
                lock (activities)
                {
                    activities.AddRange(body.AsArray().Select(item => item.DeepClone().AsObject()));
                }

                return Results.Json(true);
            });

            activity.MapPost("/getuseractivitydata", async (HttpRequest request, Store store) =>
            {
                Agent agent = store.SignedInAgent(request);
                JsonNode body = await Store.ReadBody(request);
                if (agent == null)
                {
                    return Answers.Unauthorized();
                }

                var eventIds = body["request"].AsArray().Select(item => item.Text("eventid")).ToHashSet();
                List<JsonObject> activities = store.Activities.GetOrAdd(agent.UserName, _ => new List<JsonObject>());
                lock (activities)
                {
                    return Results.Json(activities.Where(item => eventIds.Contains(item.Text("eventID"))).Select(item => new
                    {
                        EventID = int.Parse(item.Text("eventID")),
                        EventSource = item.Text("event"),
                        PolicyNumber = item.Text("policyNumber"),
                        PartyID = item.Text("partyID"),
                        CreatedDate = item.Text("createdDate")
                    }).ToList());
                }
            });

            activity.MapPost("/addtransactions", async (HttpRequest request, Store store) =>
            {
                Agent agent = store.SignedInAgent(request);
                JsonNode body = await Store.ReadBody(request);
                return agent == null ? Answers.Unauthorized()
                     : string.IsNullOrWhiteSpace(body.Text("TransactionId")) ? Answers.Error(400, "A transaction id is required.")
                     : Results.Json(true);
            });
        }
    }
}
