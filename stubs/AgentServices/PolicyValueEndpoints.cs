// Stand-in for the services of an in-force policy's values: the guaranteed lifetime income projections
// worked out from the policy's income base, the pending fund allocations, the interest credited in a date
// range, the commissions paid on the policy, and the archive of the messages of its new business case.
using System.Globalization;
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The endpoints of an in-force policy's values.
    /// </summary>
    public static class PolicyValueEndpoints
    {
        /// <summary>
        /// The yearly roll-up of the income base, simple interest, until income starts.
        /// </summary>
        private const double ROLL_UP_RATE = 0.05;

        public static void Map(WebApplication app)
        {
            MapPolicy(app, "/customers/{userId}/policies/projections/v1", (body, agent, policy, metadata, store) =>
            {
                // "RESET" sends 0 for both: the contribution is then the policy's monthly premium, and the
                // retirement age the policy's first income age.
                double contribution = body.Number("MonthlyIncome");
                if (contribution <= 0)
                {
                    contribution = store.BusinessOf(agent, "Inforce").FirstOrDefault(item => item.Text("PolicyNumber") == policy.Text("PolicyNumber")).Number("AnnualPremium") / 12;
                }

                int retirementAge = (int)body.Number("Retirementage");
                if (retirementAge <= 0)
                {
                    retirementAge = int.Parse(metadata.Text("GlirMinAge"), CultureInfo.InvariantCulture);
                }

                DateTime birth = DateTime.Parse(policy.Text("InsuredClientDOB"), CultureInfo.InvariantCulture);
                int currentAge = DateTime.Today.Year - birth.Year - (DateTime.Today.DayOfYear < birth.DayOfYear ? 1 : 0);
                var projections = new JsonObject
                {
                    ["MonthlyContribution"] = contribution,
                    ["RetirementAge"] = retirementAge,
                    ["CurrentAge"] = currentAge.ToString(CultureInfo.InvariantCulture)
                };
                for (int i = 0; i < 4; i++)
                {
                    int age = retirementAge + (5 * i);
                    projections[$"Age{i + 2}"] = age.ToString(CultureInfo.InvariantCulture);
                    projections[$"IncomeAtAge{i + 2}"] = YearlyIncome(metadata.Number("IncomeBaseAmount"), contribution, Math.Max(age - currentAge, 0), age).ToString("0.00", CultureInfo.InvariantCulture);
                }

                return Results.Json(projections);
            });

            app.MapPost("/customers/funds/getPendingAllocationRecords/v1", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonObject policy = PolicyEndpoints.Policy(store, agent, body.Text("PolicyNumber"));
                JsonNode pending = policy?["PendingAllocation"];
                if (pending == null)
                {
                    return Results.Json(new { FundValues = new { FundInfo = Array.Empty<object>() } });
                }

                double value = policy["Metadata"].Number("AccumulatedCashValue");
                List<JsonNode> funds = pending["Funds"].AsArray().ToList();
                return Results.Json(new
                {
                    EffectiveDate = pending.Text("EffectiveDate"),
                    TotalFundPercent = funds.Sum(fund => double.Parse(fund.Text("FundPercent"), CultureInfo.InvariantCulture)).ToString(CultureInfo.InvariantCulture),
                    FundValues = new
                    {
                        FundInfo = funds.Select(fund => new
                        {
                            FundNumber = fund.Text("FundNumber"),
                            FundPercent = fund.Text("FundPercent"),
                            FundAmount = (value * double.Parse(fund.Text("FundPercent"), CultureInfo.InvariantCulture) / 100).ToString("0.00", CultureInfo.InvariantCulture)
                        })
                    }
                });
            });

            MapPolicy(app, "/customers/{userId}/policies/creditinterestdetails/v1", (body, agent, policy, metadata, store) =>
            {
                // The interest of each fund credited within the dates (so many days ago), and its share of the fund's value.
                List<JsonNode> credits = (policy["InterestCredits"]?.AsArray() ?? new JsonArray())
                    .Where(credit => CommissionEndpoints.InRange(DateTime.Today.AddDays(-credit.Number("DaysAgo")).ToString("yyyy-MM-dd"), body.Text("StartDate"), body.Text("EndDate"))).ToList();
                var funds = metadata["FundInfo"].AsArray()
                    .Select(fund => (Fund: fund, Earned: credits.Where(credit => credit.Text("FundNumber") == fund.Text("fundNumber")).Sum(credit => credit.Number("Amount"))))
                    .Where(item => item.Earned > 0).ToList();
                double earned = funds.Sum(item => item.Earned);
                return Results.Json(new
                {
                    TotalInterestEarnedPolicylevel = earned,
                    CreditInterestpercentagePolicylevel = Math.Round(earned / metadata.Number("AccumulatedCashValue") * 100, 2),
                    NextInterestCreditedDate = metadata.Text("NextInterestCreditedDate"),
                    LstCreditInterestResponse = funds.Select(item => new
                    {
                        FundNumber = int.Parse(item.Fund.Text("fundNumber"), CultureInfo.InvariantCulture),
                        TotalInterestEarnedFundlevel = item.Earned,
                        CreditInterestPercentageFundlevel = Math.Round(item.Earned / item.Fund.Number("fundValue") * 100, 2)
                    })
                });
            });

            app.MapPost("/app-agentservices/commission/getcommissionpolicysearch", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonNode prompts = body?["PromptKeyValue"];
                JsonObject policy = PolicyEndpoints.Policy(store, agent, prompts.Text("Policy Number"));
                double min = double.TryParse(prompts.Text("MinCommissionAmount"), CultureInfo.InvariantCulture, out double low) ? low : 0;
                double max = double.TryParse(prompts.Text("MaxCommissionAmount"), CultureInfo.InvariantCulture, out double high) && high > 0 ? high : double.MaxValue;
                var payments = (policy?["CommissionHistory"]?.AsArray() ?? new JsonArray())
                    .Select(payment => (Payment: payment, Paid: Math.Round(payment.Number("Premium") * payment.Number("CommissionRate") * payment.Number("PartPercent") / 100, 2)))
                    .Where(item => item.Paid >= min && item.Paid <= max)
                    .Where(item => CommissionEndpoints.InRange(item.Payment.Text("PaymentDate"), prompts.Text("PaymentStartDate"), prompts.Text("PaymentEndDate")))
                    .OrderByDescending(item => item.Payment.Text("PaymentDate"))
                    .ToList();
                int pageSize = (int)body["GridInfo"].Number("PageSize");
                return Results.Json(new
                {
                    TotalRecords = payments.Count,
                    CommissionsTotal = payments.Sum(item => item.Paid),
                    CommissionStartDate = payments.LastOrDefault().Payment.Text("PaymentDate"),
                    MostRecentCommissionDate = payments.FirstOrDefault().Payment.Text("PaymentDate"),
                    CommissionPolicySearchResult = payments.Skip((int)body["GridInfo"].Number("PageIndex") * pageSize).Take(pageSize).Select(item => new
                    {
                        WritingAgentNumber = policy.Text("AgentNumber"),
                        WritingAgentName = agent.Profile["ProfileInfo"].Text("FullName"),
                        PaymentDate = item.Payment.Text("PaymentDate"),
                        CommissionPaid = item.Paid.ToString("0.00", CultureInfo.InvariantCulture),
                        PremiumAmount = item.Payment.Number("Premium").ToString("0.00", CultureInfo.InvariantCulture),
                        CommissionRate = (item.Payment.Number("CommissionRate") * 100).ToString("0.##", CultureInfo.InvariantCulture) + "%",
                        PartPercentage = item.Payment.Number("PartPercent").ToString(CultureInfo.InvariantCulture) + "%"
                    })
                });
            });

            app.MapPost("/app-agent-newbusiness/v1/inforcecasecommunication", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                // The case is closed: its messages are archived, and no more can be sent or uploaded.
                JsonObject policy = PolicyEndpoints.Policy(store, agent, body.Text("PolicyNumber"));
                return Results.Json(new { CommunicationResponseList = policy?["CaseMessages"]?.DeepClone() ?? new JsonArray(), CommunicationAllowed = false, UploadAllowed = false });
            });
        }

        /// <summary>
        /// Maps an endpoint that answers for the policy the request names, from its metadata, to the agent the
        /// request acts for.
        /// </summary>
        private static void MapPolicy(WebApplication app, string pattern, Func<JsonNode, Agent, JsonObject, JsonObject, Store, IResult> answer) =>
            app.MapPost(pattern, async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonObject policy = PolicyEndpoints.Policy(store, agent, body.Text("PolicyNumber"));
                return policy?["Metadata"] is JsonObject metadata ? answer(body, agent, policy, metadata, store) : Answers.Error(404, "The policy was not found.");
            });

        /// <summary>
        /// The yearly income from an age: the income base rolled up for the years until then, with the
        /// contributions of those years, times the withdrawal rate of the age (4% at 55, half a point more for
        /// each five years, at most 7%).
        /// </summary>
        private static double YearlyIncome(double incomeBase, double monthlyContribution, int years, int age)
        {
            double rate = Math.Min(0.04 + (0.005 * Math.Max((age - 55) / 5, 0)), 0.07);
            return ((incomeBase * (1 + (ROLL_UP_RATE * years))) + (12 * monthlyContribution * years)) * rate;
        }
    }
}
