// Stand-in for the in-force policy services: a policy's details, as titled sections of fields made from
// the seeded policy, and its transactions filtered by posting dates and payment methods, paged.
using System.Globalization;
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The in-force policy endpoints.
    /// </summary>
    public static class PolicyEndpoints
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/app-agent-enterprise/v1/inforcepolicydetails", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonObject policy = Policy(store, agent, body.Text("PolicyNumber"));
                if (policy == null)
                {
                    return Answers.Error(404, "The policy was not found.");
                }

                JsonObject inforce = store.BusinessOf(agent, "Inforce").FirstOrDefault(item => item.Text("PolicyNumber") == policy.Text("PolicyNumber"));
                return Results.Json(new
                {
                    metadata = new { ProductClass = policy.Text("ProductLine"), ProductLine = policy.Text("ProductLine"), SystemCode = policy.Text("SystemCode"), PlanCode = policy.Text("PlanCode"), RestrictionCode = policy.Text("RestrictionCode") },
                    sections = new[]
                    {
                        new { title = "Header Box", fields = new[] { new { label = "Servicing Agent", value = agent.Profile["ProfileInfo"].Text("FullName"), hidden = false } }, subsections = Array.Empty<object>(), hidden = true },
                        Section("Policy",
                            Card("Policy Information", ("Policy Number", policy.Text("PolicyNumber")), ("Status", policy.Text("PolicyStatus")), ("Product", policy.Text("ProductName")),
                                 ("Issue Date", DateTime.Parse(policy.Text("PolicyIssueDate"), CultureInfo.InvariantCulture).ToString("MM/dd/yyyy", CultureInfo.InvariantCulture))),
                            Card("Owner", ("Name", policy.Text("OwnerClientName"))),
                            Card(policy.Text("ProductLine") == "Annuity" ? "Annuitant" : "Insured", ("Name", policy.Text("InsuredClientName")))),
                        Section("Values",
                            Card("Premium", ("Annual Premium", inforce?.Number("AnnualPremium").ToString("0.00", CultureInfo.InvariantCulture) ?? "-")))
                    }
                });
            });

            app.MapPost("/app-agentservices/inforce/getpolicytransactionhistory", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonNode filters = body?["FilterValues"];
                List<string> methods = (filters.Text("PaymentMethod") ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
                List<JsonObject> transactions = (Policy(store, agent, body.Text("PolicyNumber"))?["Transactions"]?.AsArray().Select(item => (JsonObject)item.DeepClone()) ?? Enumerable.Empty<JsonObject>())
                    .Where(item => methods.Count == 0 || methods.Contains(item.Text("PaymentMethod"), StringComparer.OrdinalIgnoreCase))
                    .Where(item => CommissionEndpoints.InRange(item.Text("PostingDate"), filters.Text("PostingDateFrom"), filters.Text("PostingDateTo")))
                    .OrderByDescending(item => item.Text("PostingDate"))
                    .ToList();
                transactions.ForEach(item => item["PolicyNumber"] = body.Text("PolicyNumber"));
                int pageIndex = (int)(body?["GridInfo"]).Number("PageIndex");
                return Results.Json(new { TransactionHistoryDetails = transactions.Skip(pageIndex * CommissionEndpoints.PAGE_SIZE).Take(CommissionEndpoints.PAGE_SIZE) });
            });

            app.MapPost("/app-agentservices/inforce/gettransactiontypes", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonArray transactions = Policy(store, agent, body.Text("PolicyNumber"))?["Transactions"]?.AsArray() ?? new JsonArray();
                return Results.Json(new { TransactionFilterList = transactions.Select(item => item.Text("PaymentMethod")).Distinct() });
            });
        }

        private static JsonObject Policy(Store store, Agent agent, string policyNumber) =>
            store.BusinessOf(agent, "Policies").FirstOrDefault(item => item.Text("PolicyNumber") == policyNumber);

        private static object Section(string title, params object[] cards) => new { title, fields = Array.Empty<object>(), subsections = (object[])cards, hidden = false };

        private static object Card(string title, params (string Label, string Value)[] fields) =>
            new { title, hidden = false, fields = fields.Select(field => new { label = field.Label, value = field.Value, hidden = false }) };
    }
}
