// Stand-in for the in-force policy services: a policy's details, as titled sections of fields made from
// the seeded policy, its transactions filtered by posting dates and payment methods, paged, its
// correspondence, and a PDF of a document (of an in-force or a new business policy) made from its data.
using System.Globalization;
using System.Text.Json.Nodes;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;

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
                var metadata = (JsonObject)(policy["Metadata"]?.DeepClone() ?? new JsonObject());
                foreach (string name in new[] { "ProductLine", "SystemCode", "PlanCode", "RestrictionCode" })
                {
                    metadata[name] = policy.Text(name);
                }

                metadata["ProductClass"] = policy.Text("ProductLine");
                return Results.Json(new
                {
                    metadata,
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

            foreach (string kind in new[] { "getclientcorrespondence", "getannuitycorrespondence" })
            {
                app.MapPost("/app-agentservices/correspondence/" + kind, async (HttpRequest request, Store store) =>
                {
                    JsonNode body = await Store.ReadBody(request);
                    if (store.ActingAgent(request) is not Agent agent)
                    {
                        return Answers.Unauthorized();
                    }

                    JsonObject policy = Policy(store, agent, body.Text("FilterValue"));
                    string type = body.Text("DocumentType");
                    return Results.Json((policy?["Documents"]?.AsArray() ?? new JsonArray())
                        .Where(item => string.IsNullOrEmpty(type) || type == "ALL" || item.Text("DocumentType") == type)
                        .Where(item => NewBusinessEndpoints.In(body?["DocumentTypes"], item.Text("DocumentType")))
                        .OrderByDescending(item => item.Text("DocumentDate"))
                        .Select(item =>
                        {
                            var document = (JsonObject)item.DeepClone();
                            document["PolicyNumber"] = policy.Text("PolicyNumber");
                            return document;
                        }));
                });
            }

            app.MapGet("/app-agentservices/correspondence/getdocumenttypes/{policyNumber}/v1", (string policyNumber, HttpRequest request, Store store) =>
                store.ActingAgent(request) is Agent agent
                    ? Results.Json((Policy(store, agent, policyNumber)?["Documents"]?.AsArray() ?? new JsonArray()).Select(item => item.Text("DocumentType")).Distinct())
                    : Answers.Unauthorized());

            app.MapPost("/app-agent-newbusiness/v1/renderdocument", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.SignedInAgent(request) is not Agent signedIn)
                {
                    return Answers.Unauthorized();
                }

                string id = store.Decrypt(body.Text("Id"));
                var found = new[] { signedIn.UserName }.Concat(signedIn.DownlineAgents).Where(store.Agents.ContainsKey)
                    .SelectMany(name => store.BusinessOf(store.Agents[name], "Policies").Concat(store.BusinessOf(store.Agents[name], "NewBusiness")))
                    .SelectMany(policy => (policy["Documents"]?.AsArray() ?? new JsonArray()).Select(document => (Policy: policy, Document: (JsonObject)document)))
                    .FirstOrDefault(pair => (pair.Document.Text("DocumentHandle") ?? pair.Document.Text("DocumentID")) == id);
                return found.Document == null
                    ? Answers.Error(404, "The document was not found.")
                    : Results.File(RenderDocument(found.Policy, found.Document), "application/pdf");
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

        /// <summary>
        /// A PDF of the document: its type, policy, client and date, one line each.
        /// </summary>
        private static byte[] RenderDocument(JsonObject policy, JsonObject document) => RenderPdf(
            document.Text("DocumentType"),
            $"Policy {policy.Text("PolicyNumber")}",
            $"Owner {policy.Text("OwnerClientName") ?? policy.Text("InsuredFullName")}",
            $"Dated {DateTime.Parse(document.Text("DocumentDate"), CultureInfo.InvariantCulture):MM/dd/yyyy}");

        /// <summary>
        /// A one-page PDF of the lines.
        /// </summary>
        public static byte[] RenderPdf(params string[] lines)
        {
            using var pdf = new PdfDocument();
            PdfPage page = pdf.AddPage();
            using (XGraphics graphics = XGraphics.FromPdfPage(page))
            {
                var font = new XFont("DejaVu Sans", 12);
                for (int i = 0; i < lines.Length; i++)
                {
                    graphics.DrawString(lines[i], font, XBrushes.Black, new XPoint(50, 60 + (i * 20)));
                }
            }

            using var stream = new MemoryStream();
            pdf.Save(stream, false);
            return stream.ToArray();
        }

        public static JsonObject Policy(Store store, Agent agent, string policyNumber) =>
            store.BusinessOf(agent, "Policies").FirstOrDefault(item => item.Text("PolicyNumber") == policyNumber);

        private static object Section(string title, params object[] cards) => new { title, fields = Array.Empty<object>(), subsections = (object[])cards, hidden = false };

        private static object Card(string title, params (string Label, string Value)[] fields) =>
            new { title, hidden = false, fields = fields.Select(field => new { label = field.Label, value = field.Value, hidden = false }) };
    }
}
