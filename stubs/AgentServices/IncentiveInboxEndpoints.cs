// Stand-in for the incentives service and the new-business inbox: each incentive's credits, quotas and
// progress worked out from the seeded credits, its credit history filtered and paged, the search, and the
// unread messages by policy, which marking them read takes away.
using System.Globalization;
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The incentives (app-agent-incentives/v1) and inbox endpoints.
    /// </summary>
    public static class IncentiveInboxEndpoints
    {
        public static void Map(WebApplication app)
        {
            app.MapGet("/app-agent-incentives/v1/getIncentiveSumaryData", (HttpRequest request, Store store) =>
            {
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                return Results.Json(new
                {
                    IncentiveDetails = store.BusinessOf(agent, "Incentives").Select(incentive =>
                    {
                        Totals totals = Total(incentive);
                        return new
                        {
                            IncentiveProgramName = incentive.Text("ProgramName"),
                            PercentageAchieved = Percent(totals.Life + totals.Annuity, incentive.Number("Requirement")),
                            Requirement = Text(incentive.Number("Requirement")),
                            LifeCredits = Text(totals.Life),
                            AnnuityCredits = Text(totals.Annuity),
                            PIPAnnuityCredits = Text(totals.PipAnnuity),
                            TotalCredits = Text(totals.Life + totals.Annuity),
                            LifeQuota = Text(incentive.Number("LifeQuota")),
                            NewPolicyQuota = Text(incentive.Number("NewPolicyQuota")),
                            NewPolicyCount = Text(totals.NewPolicies),
                            EarnedthisPeriod = Text((totals.Life + totals.Annuity) * incentive.Number("EarningsRate")),
                            ProgramStartDate = incentive.Text("ProgramStartDate"),
                            ProgramEndDate = incentive.Text("ProgramEndDate")
                        };
                    }),
                    LastUpdatedDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture),
                    MidyearIncentiveFlag = false,
                    AnnualIncentiveFlag = false
                });
            });

            app.MapPost("/app-agent-incentives/v1/incentiveinfo", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonNode filter = body?["Filter"];
                List<string> creditTypes = filter?["CategoryFilter"]?.AsArray().Select(type => type.ToString()).ToList() ?? new List<string>();
                List<JsonObject> credits = Credits(store, agent, body.Text("IncentiveProgramName"))
                    .Where(item => creditTypes.Count == 0 || creditTypes.Contains(item.Text("ProductLine"), StringComparer.OrdinalIgnoreCase)
                                   || (item.Flag("PIP") && creditTypes.Contains("PIP", StringComparer.OrdinalIgnoreCase)))
                    .Where(item => CommissionEndpoints.Matches(filter?["SearchFilter"], item.Text("InsuredOrAnnuitantName"), item.Text("PolicyNumber")))
                    .Where(item => CommissionEndpoints.InRange(item.Text("CreditDate"), filter.Text("StartDate"), filter.Text("EndDate")))
                    .OrderByDescending(item => item.Text("CreditDate"))
                    .ToList();
                return Results.Json(new
                {
                    CountOfRecords = credits.Count,
                    lstIncentiveClickinfo = CommissionEndpoints.Page(credits, body).Select(item => new
                    {
                        InsuredOrAnnuitantName = item.Text("InsuredOrAnnuitantName"),
                        PolicyNumber = item.Text("PolicyNumber"),
                        Products = item.Text("Products"),
                        CreditDate = item.Text("CreditDate"),
                        CreditInfoDate = item.Text("CreditDate"),
                        Credits = Text(item.Number("Credits")),
                        NewPolicies = Text(item.Number("NewPolicies"))
                    })
                });
            });

            app.MapPost("/app-agent-incentives/v1/search", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                string text = body.Text("SearchString") ?? string.Empty;
                List<JsonObject> credits = Credits(store, agent, body.Text("IncentiveProgramName"));
                return Results.Json(CommissionEndpoints.SearchResults(credits, "InsuredOrAnnuitantName", text));
            });

            app.MapPost("/app-agent-newbusiness/v1/getlatestunreadmessages", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> unread = Received(store, agent).Where(item => !item.Flag("IsRead")).ToList();
                var byPolicy = unread.GroupBy(item => item.Text("PolicyNumber"))
                    .Select(policy => policy.OrderByDescending(item => item.Text("UpdatedDate")).ToList())
                    .OrderByDescending(policy => policy[0].Text("UpdatedDate"))
                    .ToList();
                int count = Math.Max((int)body.Number("Count"), 1);
                return Results.Json(new
                {
                    Messages = byPolicy.Skip((int)body.Number("OffSet") * count).Take(count).Select(policy => new
                    {
                        PolicyNumber = policy[0].Text("PolicyNumber"),
                        MessageId = policy[0].Text("MessageId"),
                        MessageIds = policy.Select(item => item.Text("MessageId")),
                        MessageSubject = policy[0].Text("MessageSubject"),
                        MessageBody = policy[0].Text("MessageBody"),
                        CreatedDate = policy[0].Text("CreatedDate"),
                        UpdatedDate = policy[0].Text("UpdatedDate"),
                        SenderName = policy[0].Text("SenderName"),
                        OwnerName = policy[0].Text("OwnerName"),
                        TransactionType = policy[0].Text("TransactionType"),
                        CaseUpdateCount = policy.Count(item => item.Text("TransactionType") != "Action Required"),
                        ActionRequiredCount = policy.Count(item => item.Text("TransactionType") == "Action Required"),
                        PolicyDetails = store.BusinessOf(agent, "NewBusiness").FirstOrDefault(item => item.Text("PolicyNumber") == policy[0].Text("PolicyNumber"))
                    }),
                    TotalUnreadCount = byPolicy.Count,
                    TotalUnreadMessages = unread.Count
                });
            });

            app.MapPost("/app-agent-newbusiness/v1/updateinboxnotifications", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<string> ids = body?["MessageIds"]?.AsArray().Select(id => id.ToString()).ToList() ?? new List<string>();
                foreach (JsonObject message in store.BusinessOf(agent, "InboxMessages")
                             .Where(item => body.Flag("IsClearAll") || ids.Contains(item.Text("MessageId")) || (ids.Count == 0 && item.Text("PolicyNumber") == body.Text("PolicyNumber"))))
                {
                    message["IsRead"] = true;
                }

                foreach (JsonObject policy in store.BusinessOf(agent, "NewBusiness"))
                {
                    policy["UnreadMessages"] = Received(store, agent).Count(item => !item.Flag("IsRead") && item.Text("PolicyNumber") == policy.Text("PolicyNumber"));
                }

                return Results.Json(true);
            });
        }

        public record Totals(double Life, double Annuity, double PipAnnuity, double NewPolicies);

        /// <summary>
        /// The life, annuity and PIP annuity credits and the new policies of an incentive's credit history.
        /// </summary>
        public static Totals Total(JsonObject incentive)
        {
            List<JsonNode> credits = incentive["Credits"]?.AsArray().ToList() ?? new List<JsonNode>();
            return new Totals(credits.Where(item => item.Text("ProductLine") == "Life").Sum(item => item.Number("Credits")),
                              credits.Where(item => item.Text("ProductLine") == "Annuity").Sum(item => item.Number("Credits")),
                              credits.Where(item => item.Text("ProductLine") == "Annuity" && item.Flag("PIP")).Sum(item => item.Number("Credits")),
                              credits.Sum(item => item.Number("NewPolicies")));
        }

        /// <summary>
        /// The inbox messages sent to the agent, not those the agent sent.
        /// </summary>
        private static IEnumerable<JsonObject> Received(Store store, Agent agent) =>
            store.BusinessOf(agent, "InboxMessages").Where(item => item.Text("Source") != "AgentPortal");

        private static List<JsonObject> Credits(Store store, Agent agent, string programName) =>
            store.BusinessOf(agent, "Incentives").Where(item => item.Text("ProgramName") == programName)
                 .SelectMany(item => item["Credits"].AsArray().Select(credit => credit.AsObject())).ToList();

        private static string Text(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

        private static string Percent(double achieved, double target) => target > 0 ? Text(Math.Round(achieved * 100 / target, 2)) : "0";
    }
}
