// Stand-in for the client services: the client and policy data views (their encrypted queries run over the
// seeded clients and policies), a policy's registration and paperless preference, and client intelligence:
// the case search, the case listing and the bookmarks, kept in memory.
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The client and client-intelligence endpoints.
    /// </summary>
    public static class ClientEndpoints
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/app-agent-enterprise/v1/denodo/CustomerNameSearch/views/CustomerNameSearch", async (HttpRequest request, Store store) => await Query(request, store, "Clients"));

            app.MapPost("/app-agent-enterprise/v1/denodo/CustomerNamePolicySearch/views/CustomerNamePolicySearch", async (HttpRequest request, Store store) => await Query(request, store, "Policies"));

            app.MapGet("/app-agent-enterprise/v1/{policyNumber}/getpolicyregistration", (string policyNumber, HttpRequest request, Store store) =>
                store.ActingAgent(request) is Agent agent ? Results.Json(Policy(store, agent, policyNumber).Flag("Registered")) : Answers.Unauthorized());

            app.MapPost("/app-agent-appservice/v1/getpaperlesspreference", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                return store.ActingAgent(request) is Agent agent ? Results.Json(Policy(store, agent, body.Text("PolicyNumber")).Flag("Paperless")) : Answers.Unauthorized();
            });

            app.MapPost("/app-agent-appservice/v1/addupdatebookmark", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonObject item = store.BusinessOf(agent, "CICases").FirstOrDefault(item => item.Text("CaseDetailsId") == body.Text("CaseID"));
                if (item == null)
                {
                    return Answers.Error(404, "The case was not found.");
                }

                item["IsFollowUp"] = body.Flag("IsBookMark");
                return Results.Json(true);
            });

            app.MapPost("/app-agent-appservice/v1/cicasesearch", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> cases = store.BusinessOf(agent, "CICases");
                string text = body.Text("CallReasons") ?? string.Empty;
                return text == "CATEGORY"
                    ? Results.Json(new { CiCallCategories = cases.Select(item => item.Text("Category")).Distinct().OrderBy(category => category) })
                    : Results.Json(CommissionEndpoints.SearchResults(cases, "CustomerName", text));
            });

            app.MapPost("/app-agent-appservice/v1/cicaselisting", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonNode filters = body?["Filters"];
                List<string> categories = filters?["CategoryFilter"]?.AsArray().Select(category => category.ToString()).ToList() ?? new List<string>();
                List<JsonObject> cases = store.BusinessOf(agent, "CICases")
                    .Where(item => categories.Count == 0 || categories.Contains(item.Text("Category"), StringComparer.OrdinalIgnoreCase))
                    .Where(item => CommissionEndpoints.Matches(filters?["SearchFilter"], item.Text("CustomerName"), item.Text("PolicyNumber")))
                    .Where(item => filters.Text("FollowUpFlag") != "true" || item.Flag("IsFollowUp"))
                    .Where(item => filters.Text("IsCommissionImpacted") != "true" || item.Text("CommissionImpact") == "Y")
                    .Where(item => CommissionEndpoints.InRange(item.Text("CaseDate"), filters.Text("StartDate"), filters.Text("EndDate")))
                    .OrderByDescending(item => item.Text("CaseDate"))
                    .ToList();
                int pageSize = Math.Max((int)body.Number("PageSize"), 1);
                int pageIndex = Math.Max((int)body.Number("PageIndex"), 1);
                return Results.Json(new
                {
                    TotalCount = cases.Count,
                    CaseDetailsList = cases.Skip((pageIndex - 1) * pageSize).Take(pageSize),
                    CaseDetailsActionItemsList = cases.Where(item => item.Text("CommissionImpact") == "Y")
                });
            });
        }

        private static async Task<IResult> Query(HttpRequest request, Store store, string kind)
        {
            JsonNode body = await Store.ReadBody(request);
            if (store.ActingAgent(request) is not Agent agent)
            {
                return Answers.Unauthorized();
            }

            var query = new ClientQuery(store.Decrypt(body.Text("QueryParam")));
            if (kind == "Clients")
            {
                // The client list asks for its first page at 0 and for each next one at the number of the
                // record it starts with, counting from 1.
                query.StartIndex = Math.Max(query.StartIndex - 1, 0);
            }

            List<JsonObject> rows = store.BusinessOf(agent, kind);
            if (kind == "Clients")
            {
                // A client's address and number of policies are worked out from the seeded client and policies.
                List<JsonObject> policies = store.BusinessOf(agent, "Policies");
                rows = rows.Select(row =>
                {
                    var client = (JsonObject)row.DeepClone();
                    client["ClientFullAddress"] = $"{row.Text("ClientAddressLine1")}, {row.Text("ClientCity")}, {row.Text("ClientState")} {row.Text("ClientZip")}";
                    client["PolicyCount"] = policies.Count(policy => policy.Text("InsuredClientName") == row.Text("ClientFullName") || policy.Text("OwnerClientName") == row.Text("ClientFullName"));
                    return client;
                }).ToList();
            }

            return Results.Json(new { elements = query.Run(rows) });
        }

        private static JsonObject Policy(Store store, Agent agent, string policyNumber) =>
            store.BusinessOf(agent, "Policies").FirstOrDefault(item => item.Text("PolicyNumber") == policyNumber);
    }
}
