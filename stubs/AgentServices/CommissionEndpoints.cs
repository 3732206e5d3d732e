// Stand-in for the commissions service: the pending and payable gross by company, the policies behind
// one company (filtered and paged), the search, the commission calendar and the statements, all from the
// seeded commissions.
using System.Globalization;
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The commissions service's endpoints (app-agent-commissions/v1).
    /// </summary>
    public static class CommissionEndpoints
    {
        public const int PAGE_SIZE = 10;

        public static void Map(WebApplication app)
        {
            RouteGroupBuilder commissions = app.MapGroup("/app-agent-commissions/v1");

            commissions.MapGet("/{grossType:regex(^(pendinggross|payablegross)$)}", (string grossType, HttpRequest request, Store store) =>
            {
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> items = Gross(store, agent, grossType);
                return Results.Json(new
                {
                    Commissions = items.GroupBy(item => item.Text("CompanyName")).Select(company => new
                    {
                        CompanyName = company.Key,
                        PaymentDate = company.Max(item => item.Text("PaymentDate")),
                        GrossAmount = company.Sum(item => item.Number("GrossPaid")).ToString("0.00", CultureInfo.InvariantCulture),
                        PolicyDetailsAvailableFlag = "Y"
                    }),
                    TotalGrossCommissions = items.Sum(item => item.Number("GrossPaid")).ToString("0.00", CultureInfo.InvariantCulture),
                    LastUpdatedDateTime = DateTime.Now.ToString("MM/dd/yyyy hh:mm tt", CultureInfo.InvariantCulture)
                });
            });

            commissions.MapPost("/{grossType}/policiesdetails", async (string grossType, HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonNode filter = body?["Filter"];
                List<JsonObject> items = Gross(store, agent, grossType)
                    .Where(item => item.Text("CompanyName") == body.Text("CompanyName"))
                    .Where(item => Matches(filter?["SearchFilter"], item.Text("InsuredOrAnnuitantName"), item.Text("PolicyNumber")))
                    .Where(item => InRange(item.Text("ProcessDate"), filter.Text("StartDate"), filter.Text("EndDate")))
                    .Where(item => filter == null || (filter.Number("MinPremium") <= item.Number("GrossPaid") && (filter.Number("MaxPremium") == 0 || item.Number("GrossPaid") <= filter.Number("MaxPremium"))))
                    .ToList();
                return Results.Json(new { CountOfRecords = items.Count, PoliciesCommissionDetails = Page(items, body) });
            });

            commissions.MapPost("/search", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                string text = body.Text("SearchString") ?? string.Empty;
                List<JsonObject> items = Gross(store, agent, body.Text("CommissionsType"));
                return Results.Json(SearchResults(items, "InsuredOrAnnuitantName", text));
            });

            commissions.MapGet("/calendar/companies", (HttpRequest request, Store store) =>
                store.ActingAgent(request) is Agent agent
                    ? Results.Json(new { CompanyList = store.BusinessOf(agent, "CommissionCalendar").Select(item => item.Text("Company")).Distinct() })
                    : Answers.Unauthorized());

            commissions.MapGet("/calendar", (string company, int month, int year, HttpRequest request, Store store) =>
            {
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                string companyName = store.Decrypt(company);
                string monthPrefix = $"{year:0000}-{month:00}";
                return Results.Json(new
                {
                    CommissionCalenders = Calendar(store, agent)
                        .Where(item => item.Text("Company") == companyName && item.Text("CommissionPayDate").StartsWith(monthPrefix))
                        .OrderBy(item => item.Text("CommissionCutOffDate"))
                });
            });

            commissions.MapGet("/statement/companies", (HttpRequest request, Store store) =>
                store.ActingAgent(request) is Agent agent
                    ? Results.Json(new { CompanyList = store.BusinessOf(agent, "Statements").Select(item => item.Text("CompanyName")).Distinct() })
                    : Answers.Unauthorized());

            commissions.MapPost("/statementinfo", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<string> companies = body?["CompanyList"]?.AsArray().Select(company => company.ToString()).ToList() ?? new List<string>();
                List<JsonObject> items = store.BusinessOf(agent, "Statements")
                    .Where(item => companies.Count == 0 || companies.Contains(item.Text("CompanyName")))
                    .Where(item => InRange(item.Text("PaymentDate"), body.Text("StartDate"), body.Text("EndDate")))
                    .OrderByDescending(item => item.Text("PaymentDate"))
                    .ToList();
                return Results.Json(new { CountOfRecords = items.Count, CommissionStatements = Page(items, body) });
            });
        }

        /// <summary>
        /// The agent's commission calendar: each seeded company's cut-off and pay day, the days before the
        /// month's last day that it seeds, in each month from a year before today's to a year after.
        /// </summary>
        public static List<JsonObject> Calendar(Store store, Agent agent)
        {
            var month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            List<JsonObject> companies = store.BusinessOf(agent, "CommissionCalendar");
            return Enumerable.Range(-11, 25).Select(offset => month.AddMonths(offset).AddDays(-1))
                .SelectMany(lastDay => companies.Select(company => new JsonObject
                {
                    ["Company"] = company.Text("Company"),
                    ["CommissionCutOffDate"] = lastDay.AddDays(-company.Number("CutOffDaysBeforeMonthEnd")).ToString("yyyy-MM-dd"),
                    ["CommissionPayDate"] = lastDay.AddDays(-company.Number("PayDaysBeforeMonthEnd")).ToString("yyyy-MM-dd")
                }))
                .ToList();
        }

        private static List<JsonObject> Gross(Store store, Agent agent, string grossType) =>
            store.BusinessOf(agent, "Commissions").Where(item => item.Text("Type") == grossType).ToList();

        /// <summary>
        /// The client names (in the name field) and policy numbers of the items that hold the search text.
        /// </summary>
        public static object SearchResults(List<JsonObject> items, string nameField, string text) => new
        {
            CustomerNames = items.Select(item => item.Text(nameField)).Where(name => name.Contains(text, StringComparison.OrdinalIgnoreCase)).Distinct(),
            PolicyNumbers = items.Select(item => item.Text("PolicyNumber")).Where(number => number.Contains(text, StringComparison.OrdinalIgnoreCase)).Distinct()
        };

        /// <summary>
        /// The items of the request's page (PageIndex from 1), PAGE_SIZE to a page.
        /// </summary>
        public static IEnumerable<JsonObject> Page(List<JsonObject> items, JsonNode body) =>
            items.Skip((Math.Max((int)body.Number("PageIndex"), 1) - 1) * PAGE_SIZE).Take(PAGE_SIZE);

        /// <summary>
        /// Whether any search text is in any of the values, each of its words in any order ("Foster, Dana"
        /// finds "Dana Foster"); no search text matches all.
        /// </summary>
        public static bool Matches(JsonNode searchFilter, params string[] values)
        {
            List<string> texts = searchFilter?.AsArray().Select(text => text?.ToString()).Where(text => !string.IsNullOrWhiteSpace(text)).ToList();
            return texts == null || texts.Count == 0 || texts.Any(text => values.Any(value => value != null
                && text.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).All(word => value.Contains(word, StringComparison.OrdinalIgnoreCase))));
        }

        /// <summary>
        /// Whether the date is within the range, its end day included; an empty side is open. The app sends
        /// the days as yyyyMMdd or as dates.
        /// </summary>
        public static bool InRange(string date, string start, string end)
        {
            DateTime value = DateTime.Parse(date, CultureInfo.InvariantCulture);
            return (!TryDate(start, out DateTime from) || value >= from.Date)
                && (!TryDate(end, out DateTime to) || value < to.Date.AddDays(1));
        }

        private static bool TryDate(string text, out DateTime date) =>
            DateTime.TryParseExact(text, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
            || DateTime.TryParse(text, CultureInfo.InvariantCulture, out date);
    }
}
