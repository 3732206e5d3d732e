// Stand-in for the new business and transfer services: the policy list filtered (the quick filters, the
// categories, the search) and paged, the unread-message status, the filter categories and search, the
// transfer reports by agent and by origin, the transfer search and a transfer's policy details, from the
// seeded new business and transfers.
using System.Globalization;
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The new business and transfer endpoints.
    /// </summary>
    public static class NewBusinessEndpoints
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/app-agent-newbusiness/v1/policydetails", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonNode filters = body?["Filters"];
                List<JsonObject> policies = store.BusinessOf(agent, "NewBusiness")
                    .Where(item => CommissionEndpoints.Matches(filters?["SearchString"], item.Text("InsuredFullName"), item.Text("PolicyNumber")))
                    .Where(item => string.IsNullOrWhiteSpace(filters.Text("GlobalSearch")) || CommissionEndpoints.Matches(new JsonArray(filters.Text("GlobalSearch")), item.Text("InsuredFullName"), item.Text("PolicyNumber")))
                    .Where(item => In(filters?["PolicyStatus"], item.Text("Status")) && In(filters?["DeliveryStatus"], item.Text("EDeliveryStatus")))
                    .Where(item => !filters.Flag("IsBusinessAtRiskFlag") || item.Flag("AtRisk"))
                    .Where(item => !filters.Flag("HasUnreadMessages") || item.Number("UnreadMessages") > 0)
                    .Where(item => QuickFilter(filters.Text("ActionRequired"), item))
                    .Where(item => item.Number("AnnualPremium") >= filters.Number("MinAnticipatedAnnualPremium")
                                   && (filters.Number("MaxAnticipatedAnnualPremium") == 0 || item.Number("AnnualPremium") <= filters.Number("MaxAnticipatedAnnualPremium")))
                    .OrderByDescending(item => item.Text("LastUpdatedDate"))
                    .ToList();
                return Results.Json(new { lstFilterResponse = CommissionEndpoints.Page(policies, body), TotalRecordCount = policies.Count });
            });

            app.MapPost("/app-agent-newbusiness/v1/unreadmessagestatusforpolicies", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> messages = store.BusinessOf(agent, "InboxMessages");
                return Results.Json(new
                {
                    PolicyUnreadMessageStatus = (body?["PolicyNumbers"]?.AsArray() ?? new JsonArray()).Select(number => number.ToString()).Select(number => new
                    {
                        PolicyNumber = number,
                        TotalCount = messages.Count(item => item.Text("PolicyNumber") == number),
                        HasUnreadMessage = messages.Any(item => item.Text("PolicyNumber") == number && !item.Flag("IsRead"))
                    })
                });
            });

            app.MapPost("/app-agent-newbusiness/v1/filters", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> policies = store.BusinessOf(agent, "NewBusiness");
                string text = body.Text("SearchString") ?? string.Empty;
                bool categories = text == "CATEGORY";
                return Results.Json(new
                {
                    LstClientname = policies.Select(item => item.Text("InsuredFullName")).Where(name => categories || name.Contains(text, StringComparison.OrdinalIgnoreCase)).Distinct(),
                    Policylist = policies.Select(item => item.Text("PolicyNumber")).Where(number => categories || number.Contains(text, StringComparison.OrdinalIgnoreCase)).Distinct(),
                    StatusList = categories ? policies.Select(item => item.Text("Status")).Distinct() : Enumerable.Empty<string>(),
                    DeliveryStatusList = categories ? policies.Select(item => item.Text("EDeliveryStatus")).Where(status => !string.IsNullOrEmpty(status)).Distinct() : Enumerable.Empty<string>(),
                    CompanyCodeList = categories ? new[] { "01" } : Array.Empty<string>()
                });
            });

            app.MapPost("/app-agentservices/newbusiness/gettransferagentreport", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> all = Transfers(store, agent);
                List<JsonObject> transfers = all
                    .Where(item => string.IsNullOrWhiteSpace(body.Text("ReportName")) || TransferQuickFilter(body.Text("ReportName"), item, all))
                    .Where(item => CommissionEndpoints.Matches(body?["SearchFilterList"], item.Text("InsuredOrAnnuitantName"), item.Text("PolicyNumber")))
                    .Where(item => In(body?["PolicyStatusList"], item.Text("PolicyStatus")) && In(body?["CompanyList"], item.Text("ReplacedCompany")))
                    .ToList();
                int pageIndex = (int)(body?["GridInfo"]).Number("PageIndex");
                return Results.Json(new
                {
                    AgentTransfer = transfers.Skip(pageIndex * CommissionEndpoints.PAGE_SIZE).Take(CommissionEndpoints.PAGE_SIZE),
                    TotalRecordCount = transfers.Count,
                    LastUpdated = DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture)
                });
            });

            app.MapPost("/app-agentservices/newbusiness/gettransferoriginschartdata", (HttpRequest request, Store store) =>
                store.ActingAgent(request) is Agent agent ? Results.Json(new { AgentTransfer = Transfers(store, agent) }) : Answers.Unauthorized());

            app.MapPost("/app-agentservices/newbusiness/getsearchtransferreport", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> transfers = Transfers(store, agent);
                string text = body.Text("SearchText") ?? string.Empty;
                bool categories = text == "CATEGORY";
                return Results.Json(new
                {
                    ClientNameList = transfers.Select(item => item.Text("InsuredOrAnnuitantName")).Where(name => categories || name.Contains(text, StringComparison.OrdinalIgnoreCase)).Distinct(),
                    PolicyNumberList = transfers.Select(item => item.Text("PolicyNumber")).Where(number => categories || number.Contains(text, StringComparison.OrdinalIgnoreCase)).Distinct(),
                    CompanyList = categories ? transfers.Select(item => item.Text("ReplacedCompany")).Distinct() : Enumerable.Empty<string>(),
                    PolicyStatusList = categories ? transfers.Select(item => item.Text("PolicyStatus")).Distinct() : Enumerable.Empty<string>()
                });
            });

            app.MapPost("/app-agent-newbusiness/v1/getpolicydetails", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonObject policy = store.BusinessOf(agent, "NewBusiness").Concat(store.BusinessOf(agent, "Policies"))
                    .FirstOrDefault(item => item.Text("PolicyNumber") == body.Text("PolicyNumber"));
                return policy == null
                    ? Answers.Error(404, "The policy was not found.")
                    : Results.Json(new { PolicyDetails = policy.Where(field => field.Value is JsonValue).ToDictionary(field => field.Key, field => field.Value.ToString()) });
            });
        }

        /// <summary>
        /// The agent's transfers, numbered, with the status of the policy each goes to.
        /// </summary>
        private static List<JsonObject> Transfers(Store store, Agent agent)
        {
            List<JsonObject> newBusiness = store.BusinessOf(agent, "NewBusiness");
            List<JsonObject> transfers = store.BusinessOf(agent, "Transfers");
            return transfers.Select((item, index) =>
            {
                var transfer = (JsonObject)item.DeepClone();
                transfer["SlNo"] = index + 1;
                transfer["PolicyStatus"] = newBusiness.FirstOrDefault(policy => policy.Text("PolicyNumber") == item.Text("PolicyNumber")).Text("Status") ?? "Inforce";
                transfer["MultiTransferCount"] = transfers.Count(other => other.Text("PolicyNumber") == item.Text("PolicyNumber")).ToString();
                foreach (string name in new[] { "FundExpected", "FundReceived", "AAP", "DaysOpen" })
                {
                    transfer[name] = item.Number(name).ToString(CultureInfo.InvariantCulture);
                }

                // The app reads these under the services' own names.
                transfer["TransferProcessStatus"] = item.Text("TransferStatus");
                transfer["AmountofTransferExpected"] = transfer.Text("FundExpected");
                transfer["AmountofTransferReceived"] = transfer.Text("FundReceived");
                transfer["DateRequestReceived"] = item.Text("RequestedDate");
                transfer["DateMoneyReceived"] = item.Text("ReceivedDate");
                transfer["AnticipatedAnnualPremium"] = transfer.Text("AAP");

                return transfer;
            }).ToList();
        }

        /// <summary>
        /// Tells whether the policy's eDelivery waits for the agent or the client.
        /// </summary>
        public static bool IsOutstandingEDelivery(JsonObject policy) => policy.Text("EDeliveryStatus") is "eDelivery with Agent" or "eDelivery with Client";

        /// <summary>
        /// The home page's transfer quick filters, by title, as the overview counts them; another name is a
        /// transfer status.
        /// </summary>
        private static bool TransferQuickFilter(string title, JsonObject transfer, List<JsonObject> transfers) => title switch
        {
            "All Pending Transfers" => transfer.Text("TransferStatus") == "Pending",
            "Policies with Multiple Transfers" => transfers.Count(other => other.Text("PolicyNumber") == transfer.Text("PolicyNumber")) > 1,
            "90+ Days old Transfers (Will be closed at 180)" => transfer.Number("DaysOpen") > 90,
            "Transfers closing in Less than 30 days" => transfer.Number("DaysOpen") < 30,
            "Internal Exchanges" => transfer.Flag("Internal"),
            "Term Conversions" => transfer.Flag("TermConversion"),
            _ => transfer.Text("TransferStatus") == title
        };

        internal static bool In(JsonNode list, string value) =>
            list is not JsonArray values || values.Count == 0 || values.Any(item => string.Equals(item?.ToString(), value, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// The home page's new business quick filters, by title.
        /// </summary>
        private static bool QuickFilter(string title, JsonObject policy) => title switch
        {
            "Pending New Business" => policy.Text("Status") == "Pending",
            "Pending Requirements" => policy.Number("PendingRequirements") > 0,
            "Issued, Pending EFT" => policy.Flag("PendingEFT"),
            "Outstanding eDelivery" => IsOutstandingEDelivery(policy),
            _ => true
        };
    }
}
