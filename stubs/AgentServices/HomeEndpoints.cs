// Stand-in for what the home page asks of the services: the overview of the agent's business, the downline
// count, the unread new-business messages, the client-intelligence counts, the news blog's posts and its
// training events, all worked out from the seeded data.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace AgentServices
{
    /// <summary>
    /// The home page's endpoints.
    /// </summary>
    public static class HomeEndpoints
    {
        public const int NEWS_PAGE_SIZE = 10;

        /// <summary>
        /// What has no value is not sent: an agent with no commission calendar gets no payment or cut-off date.
        /// </summary>
        private static readonly JsonSerializerOptions WithoutNulls = new() { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };

        public static void Map(WebApplication app)
        {
            app.MapGet("/app-agent-enterprise/v1/landingpagedata", (HttpRequest request, Store store) =>
                store.ActingAgent(request) is Agent agent ? Results.Json(Overview(store, agent), WithoutNulls) : Answers.Unauthorized());

            app.MapGet("/app-agent-enterprise/v1/downlineagentinfo", (HttpRequest request, Store store) =>
                store.SignedInAgent(request) is Agent agent ? Results.Json(new { DownlineAgentsCount = agent.DownlineAgents.Count }) : Answers.Unauthorized());

            app.MapPost("/app-agent-newbusiness/v1/countofureadmessagepolicies", (HttpRequest request, Store store) =>
                store.ActingAgent(request) is Agent agent
                    ? Results.Text(store.BusinessOf(agent, "NewBusiness").Count(policy => policy.Number("UnreadMessages") > 0).ToString())
                    : Answers.Unauthorized());

            app.MapPost("/app-agent-appservice/v1/getcihomepagecounts", (HttpRequest request, Store store) =>
            {
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> cases = store.BusinessOf(agent, "CICases");
                return Results.Json(new
                {
                    Clientcount = cases.Select(item => item.Text("CustomerName")).Distinct().Count(),
                    TotalEventcount = cases.Count,
                    CategoryList = cases.GroupBy(item => item.Text("Category")).Select(group => new { Category = group.Key, TotalCount = group.Count().ToString() })
                });
            });

            app.MapGet("/blog/wp-json/tribe/events/v1/events/", (int? page, int? per_page, string start_date, string end_date, Store store) =>
                Results.Json(TrainingEvents(store, page ?? 1, per_page ?? 10, start_date, end_date)));

            // The sticky query ignores page and returns every sticky post at once, and per_page is
            // never read, so a page always holds ten posts. WordPress pages sticky posts too and
            // honours per_page (ten by default). It also sends the X-WP-Total and X-WP-TotalPages
            // headers, which this stub leaves out, and answers a page past the last with a 400
            // error where this stub gives an empty list.
            app.MapGet("/blog/wp-json/wp/v2/posts/", (int? sticky, int? page, Store store) =>
            {
                IEnumerable<JsonNode> posts = store.ReadData("news.json").AsArray().OrderByDescending(post => post.Text("date"));
                return Results.Json(sticky == 1
                    ? posts.Where(post => post.Flag("sticky"))
                    : posts.Skip(((page ?? 1) - 1) * NEWS_PAGE_SIZE).Take(NEWS_PAGE_SIZE));
            });
        }

        /// <summary>
        /// The blog's training events from the start date (today unless given) to the end date, paged; each
        /// seeded event is a number of days from today.
        /// </summary>
        public static object TrainingEvents(Store store, int page, int perPage, string startDate, string endDate)
        {
            DateTime from = DateTime.TryParse(startDate, CultureInfo.InvariantCulture, out DateTime start) ? start.Date : DateTime.Today;
            DateTime? to = DateTime.TryParse(endDate, CultureInfo.InvariantCulture, out DateTime end) ? end.Date.AddDays(1) : null;
            List<JsonObject> events = store.ReadData("events.json").AsArray().Select(item =>
            {
                var trainingEvent = (JsonObject)item.DeepClone();
                DateTime begins = DateTime.Today.AddDays(item.Number("DaysFromToday")).AddHours(item.Number("Hour"));
                trainingEvent["start_date"] = begins.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                trainingEvent["end_date"] = begins.AddMinutes(item.Number("Minutes")).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                return trainingEvent;
            }).Where(item => string.CompareOrdinal(item.Text("start_date"), from.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) >= 0
                             && (to == null || string.CompareOrdinal(item.Text("start_date"), to.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)) < 0))
              .ToList();
            perPage = Math.Max(perPage, 1);
            // The Events Calendar's own reply also carries the total event count and page links;
            // this stub sends only the events and total_pages.
            return new { events = events.Skip((Math.Max(page, 1) - 1) * perPage).Take(perPage), total_pages = (events.Count + perPage - 1) / perPage };
        }

        /// <summary>
        /// The overview of the agent's business: new business, in force, transfers, commissions and incentives.
        /// </summary>
        public static object Overview(Store store, Agent agent)
        {
            List<JsonObject> newBusiness = store.BusinessOf(agent, "NewBusiness");
            List<JsonObject> inforce = store.BusinessOf(agent, "Inforce");
            List<JsonObject> transfers = store.BusinessOf(agent, "Transfers");
            List<JsonObject> commissions = store.BusinessOf(agent, "Commissions");
            List<JsonObject> calendar = CommissionEndpoints.Calendar(store, agent);
            var transferPolicies = transfers.GroupBy(item => item.Text("PolicyNumber")).ToList();
            string today = DateTime.Today.ToString("yyyy-MM-dd");

            return new
            {
                AgentNewBusinessCases = new
                {
                    TotalNumberOfCases = newBusiness.Count,
                    TotalAnnualPremium = newBusiness.Sum(item => item.Number("AnnualPremium")),
                    TotalModalPremium = newBusiness.Sum(item => item.Number("ModalPremium")),
                    TotalPendingNbCount = newBusiness.Count(item => item.Text("Status") == "Pending"),
                    TotalBusinessAtRiskCount = newBusiness.Count(item => item.Flag("AtRisk")),
                    TotalPendingRequirementsCount = newBusiness.Count(item => item.Number("PendingRequirements") > 0),
                    TotalPendingeDeliveryCount = newBusiness.Count(NewBusinessEndpoints.IsOutstandingEDelivery),
                    TotalPendingEFTCount = newBusiness.Count(item => item.Flag("PendingEFT"))
                },
                AgentInforceCases = new { TotalAnnualPremium = inforce.Sum(item => item.Number("AnnualPremium")), TotalCases = inforce.Count },
                Transfer = new
                {
                    TransferCases = transferPolicies.Count,
                    TotalAAP = transferPolicies.Sum(policy => policy.First().Number("AAP")),
                    TotalAmountExpected = transfers.Sum(item => item.Number("FundExpected")),
                    MultiTransferPolicyCount = transferPolicies.Count(policy => policy.Count() > 1),
                    TransfersOver90DayCount = transfers.Count(item => item.Number("DaysOpen") > 90),
                    TransfersBelow30DayCount = transfers.Count(item => item.Number("DaysOpen") < 30),
                    InternalExchangeTransferCount = transfers.Count(item => item.Flag("Internal")),
                    TermConversionCount = transfers.Count(item => item.Flag("TermConversion"))
                },
                Commissions = new
                {
                    TotalPendingCommission = commissions.Where(item => item.Text("Type") == "pendinggross").Sum(item => item.Number("GrossPaid")),
                    TotalPayableCommission = commissions.Where(item => item.Text("Type") == "payablegross").Sum(item => item.Number("GrossPaid")),
                    PaymentDate = calendar.Select(item => item.Text("CommissionPayDate")).Where(date => string.CompareOrdinal(date, today) >= 0).Min(),
                    CutOffDate = calendar.Select(item => item.Text("CommissionCutOffDate")).Where(date => string.CompareOrdinal(date, today) >= 0).Min()
                },
                IncentiveSummaryList = store.BusinessOf(agent, "Incentives").Select(item =>
                {
                    IncentiveInboxEndpoints.Totals totals = IncentiveInboxEndpoints.Total(item);
                    double total = totals.Life + totals.Annuity;
                    return new
                    {
                        ProgramName = item.Text("ProgramName"),
                        LifeQuota = item.Number("LifeQuota"),
                        Quotas = item.Number("Requirement"),
                        LifeCredits = totals.Life,
                        AnnuityCredits = totals.Annuity,
                        TotalCredits = total,
                        PercentageAchieved = item.Number("Requirement") > 0 ? Math.Round(total * 100 / item.Number("Requirement"), 2) : 0
                    };
                })
            };
        }
    }
}
