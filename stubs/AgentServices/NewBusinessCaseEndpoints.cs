// Stand-in for the services of a new business case: its details and requirements, the status history of
// its third-party requirements, the case tracker with eDelivery, its documents and roles, the policy
// promise order, unlock or resend of the eDelivery envelope, and its messages. The messages are the
// agent's inbox messages of the policy, threaded; a message the agent posts joins them, and an uploaded
// document is kept when it is a PDF and marks its requirement received.
using System.Globalization;
using System.Text;
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The endpoints of a new business case.
    /// </summary>
    public static class NewBusinessCaseEndpoints
    {
        private const string NEW_BUSINESS_MAILBOX = "newbusiness@insurer.example";

        public static void Map(WebApplication app)
        {
            app.MapPost("/app-agent-newbusiness/v1/policy", (string policyNumber, HttpRequest request, Store store) =>
            {
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                if (Case(store, agent, store.Decrypt(policyNumber)) is not JsonObject policy)
                {
                    return Answers.Error(404, "The policy was not found.");
                }

                var details = (JsonObject)(policy["Details"]?.DeepClone() ?? new JsonObject());
                details["Product"] = policy.Text("Product");
                details["Status"] = policy.Text("Status");
                details["SubmitDate"] = policy.Text("SubmitDate");
                details["InsuredFullName"] = policy.Text("InsuredFullName");
                details["IsUnderwriterAvailable"] = !string.IsNullOrWhiteSpace(details.Text("Underwriter"));
                details["OutstandingRequirement"] ??= new JsonArray();
                details["SatisfiedRequirement"] ??= new JsonArray();
                foreach (string name in new[] { "FaceAmount", "ModalPremium" })
                {
                    details[name] = policy.Number(name).ToString(CultureInfo.InvariantCulture);
                }

                // The case's transfers are the agent's transfers of the policy.
                details["TransferStatus"] = new JsonArray(store.BusinessOf(agent, "Transfers").Where(item => item.Text("PolicyNumber") == policy.Text("PolicyNumber"))
                    .Select(item => (JsonNode)new JsonObject
                    {
                        ["TransferCompany"] = item.Text("ReplacedCompany"),
                        ["TransferInsuredName"] = item.Text("InsuredOrAnnuitantName"),
                        ["TransferStatus"] = item.Text("TransferStatus"),
                        ["TransferDateReceived"] = item.Text("ReceivedDate"),
                        ["TransferAmtExpected"] = item.Number("FundExpected").ToString(CultureInfo.InvariantCulture),
                        ["TransferAmtReceived"] = item.Number("FundReceived").ToString(CultureInfo.InvariantCulture)
                    }).ToArray());

                return Results.Json(details);
            });

            app.MapPost("/app-agent-newbusiness/v1/{policyNumber}/getthirdpartyrequirementstatushistory", (string policyNumber, HttpRequest request, Store store) =>
                store.ActingAgent(request) is Agent agent
                    ? Results.Json((Case(store, agent, policyNumber)?["ThirdPartyHistory"]?.AsArray() ?? new JsonArray()).Select(item =>
                    {
                        var history = (JsonObject)item.DeepClone();
                        history["PolicyNumber"] = policyNumber;
                        return history;
                    }))
                    : Answers.Unauthorized());

            app.MapPost("/app-agent-newbusiness/v1/lorverous", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonObject policy = Case(store, agent, body.Text("PolicyNumber"));
                JsonNode delivery = policy?["Delivery"];
                return Results.Json(new
                {
                    CaseTrackerStatusDetails = policy?["CaseTracker"]?.DeepClone(),
                    eDeliveryDetails = new
                    {
                        PolicyNumber = policy.Text("PolicyNumber"),
                        NBPolicyNumber = policy.Text("PolicyNumber"),
                        EnvelopeID = delivery.Text("EnvelopeID"),
                        EnvelopeCreatedDate = delivery.Text("EnvelopeCreatedDate"),
                        PrimaryAgentNumber = delivery.Text("PrimaryAgentNumber"),
                        PolicyType = delivery.Text("PolicyType"),
                        PolicyStatus = policy.Text("Status"),
                        DerivedStatusDescrption = delivery.Text("DerivedStatusDescription"),
                        eDeliveryCaseTrackerStatusDetails = delivery?["Stages"]?.DeepClone(),
                        PolicyPromiseDetails = delivery?["PolicyPromise"]?.DeepClone()
                    },
                    NBBannerDetails = delivery?["Banner"]?.DeepClone()
                });
            });

            app.MapPost("/customers/policies/getpolicydocuments/v2", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                var documents = (body?["DocRequest"]?.AsArray() ?? new JsonArray())
                    .Select(item => Case(store, agent, store.Decrypt(item.Text("PolicyNumber"))))
                    .Where(policy => policy?["Documents"] != null)
                    .Select(policy => new { Title = "POLICY", PolicyNumber = policy.Text("PolicyNumber"), Docs = policy["Documents"].DeepClone() });
                return Results.Json(new { Documents = documents });
            });

            app.MapPost("/app-agent-enterprise/v1/getpolicyroles", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonObject policy = Case(store, agent, body.Text("PolicyNumber"));
                return policy?["Roles"] == null
                    ? Answers.Error(404, "The policy has no roles.")
                    : Results.Json(new { name = "policyroles", elements = new[] { new { PolicyNumber = policy.Text("PolicyNumber"), NBPolicyNumber = policy.Text("PolicyNumber"), Roles = policy["Roles"].DeepClone() } } });
            });

            app.MapPost("/app-agent-enterprise/v1/requestedeliverycertificate", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                // The promise is mailed to the address given; an order needs a whole one.
                JsonNode address = body?["Address"];
                if (Case(store, agent, body.Text("PolicyNumber"))?["Delivery"] is not JsonObject delivery
                    || new[] { "AddressLine1", "City", "State", "ZipCode" }.Any(name => string.IsNullOrWhiteSpace(address.Text(name))))
                {
                    return Answers.Error(400, "The policy promise could not be ordered.");
                }

                delivery["PolicyPromise"] = new JsonObject
                {
                    ["OrderId"] = store.BusinessOf(agent, "NewBusiness").Count(item => item["Delivery"]?["PolicyPromise"] != null) + 1,
                    ["PolicyNumber"] = body.Text("PolicyNumber"),
                    ["UserId"] = body.Text("UserId"),
                    ["RequestType"] = body.Text("RequestorType"),
                    ["RecipientFirstName"] = body.Text("FirstName"),
                    ["RecipientLastName"] = body.Text("LastName"),
                    ["RequestedSource"] = body.Text("RequestSource"),
                    ["RequestedState"] = "INITIATED",
                    ["OrderCreationDate"] = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture),
                    ["Address"] = address.DeepClone(),
                    ["Contact"] = body?["Contact"]?.DeepClone()
                };
                return Results.Json(new { Status = "Initiated" });
            });

            app.MapPost("/app-agent-newbusiness/v1/unlockorresendenvelope", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonObject policy = Case(store, agent, body.Text("PolicyNumber"));
                if (policy?["Delivery"] is not JsonObject delivery || delivery.Text("EnvelopeID") != body.Text("EnvelopeId"))
                {
                    return Results.Json(new { ResponseCode = 404, ResponseMessage = "The envelope was not found." });
                }

                // An envelope is sent again at most once in 15 minutes.
                if (DateTime.TryParse(delivery.Text("LastSent"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out DateTime lastSent) && DateTime.UtcNow - lastSent < TimeSpan.FromMinutes(15))
                {
                    return Results.Json(new { ResponseCode = 204, ResponseMessage = "The envelope was sent less than 15 minutes ago." });
                }

                delivery["LastSent"] = DateTime.UtcNow.ToString("o");
                if (delivery.Text("DerivedStatusDescription") == "Locked")
                {
                    // An unlocked envelope is with the client again, to sign it: the tracker's current stage and the banner say so.
                    delivery["DerivedStatusDescription"] = "eDelivery with Client";
                    policy["EDeliveryStatus"] = "eDelivery with Client";
                    delivery["Stages"].AsArray().First(stage => stage.Flag("IsCurrentStatus"))["PolicyStatus"] = "Signed by Client";
                    delivery["Banner"]["Description"] = "The policy was sent to {Client} for eDelivery.";
                    delivery["Banner"]["ShortDescription"] = "eDelivery sent";
                    delivery["Banner"]["NotificationType"] = "Info";
                }

                return Results.Json(new { ResponseCode = 200, ResponseMessage = "Sent", Email = delivery.Text("ClientEmail") });
            });

            app.MapPost("/app-agent-newbusiness/v1/{policyNumber}/getcasecommunication", (string policyNumber, HttpRequest request, Store store) =>
            {
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                JsonObject policy = Case(store, agent, policyNumber);
                List<JsonObject> messages = store.BusinessOf(agent, "InboxMessages").Where(item => item.Text("PolicyNumber") == policyNumber)
                    .OrderBy(item => item.Text("CreatedDate")).Select(item => Message(item, agent)).ToList();
                return Results.Json(new
                {
                    CommunicationResponseList = messages.Where(item => item.Text("InReplyToId") == null).Select(parent =>
                    {
                        parent["MessageReplyList"] = new JsonArray(messages.Where(reply => reply.Text("InReplyToId") != null && reply.Text("ThreadId") == parent.Text("ThreadId"))
                                                                           .Select(reply => reply.DeepClone()).ToArray());
                        return parent;
                    }),
                    CommunicationAllowed = policy.Flag("IsResonantPolicy"),
                    UploadAllowed = policy.Flag("IsResonantPolicy")
                });
            });

            app.MapPost("/app-agent-newbusiness/v1/addupdatecasecommunication", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                return store.ActingAgent(request) is Agent agent
                    ? Results.Json(body.AsArray().Select(item => Post(store, agent, item?["EmailRequest"]?["Email"])))
                    : Answers.Unauthorized();
            });

            app.MapPost("/app-agent-newbusiness/v1/sendcasecommunication", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                var uploads = (body?["DocHandleRequest"]?.AsArray() ?? new JsonArray())
                    .SelectMany(upload => upload["UploadedFiles"].AsArray().OrderBy(file => file.Number("FileOrder"))
                        .Select(file => (Request: upload, Pdf: Convert.FromBase64String(file.Text("FileContent"))))).ToList();
                if (uploads.Count == 0 || uploads.Any(upload => !Encoding.ASCII.GetString(upload.Pdf.Take(5).ToArray()).Equals("%PDF-")))
                {
                    return Answers.Error(400, "Only PDF documents can be uploaded.");
                }

                foreach (var upload in uploads)
                {
                    string policyNumber = upload.Request["Keywords"].AsArray().FirstOrDefault(keyword => keyword.Text("Key") == "PolicyNumber").Text("Value");
                    store.Uploads.Enqueue((policyNumber, upload.Request.Text("DocumentName"), upload.Pdf));
                    foreach (JsonNode requirement in Case(store, agent, policyNumber)?["Details"]?["OutstandingRequirement"]?.AsArray().Where(item => item.Text("Requirement") == upload.Request.Text("DocumentName")) ?? Enumerable.Empty<JsonNode>())
                    {
                        requirement["Status"] = "RECEIVED";
                        requirement["ReceivedDate"] = DateTime.Today.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
                        requirement["IsDocFormAvailable"] = "N";
                    }
                }

                return Results.Json(body["CaseCommunicationMessages"].AsArray().Select(item => Post(store, agent, item?["EmailRequest"]?["Email"])));
            });
        }

        private static JsonObject Case(Store store, Agent agent, string policyNumber) =>
            store.BusinessOf(agent, "NewBusiness").FirstOrDefault(item => item.Text("PolicyNumber") == policyNumber);

        /// <summary>
        /// Adds a message the agent sent to the policy's messages, read, its body decoded.
        /// </summary>
        private static object Post(Store store, Agent agent, JsonNode email)
        {
            JsonNode body = email?["Body"];
            string text = body.Text("EncodeType") == "Base64" ? Encoding.UTF8.GetString(Convert.FromBase64String(body.Text("HTMLData"))) : body.Text("HTMLData");
            DateTime date = DateTime.Parse(email.Text("Date"), CultureInfo.InvariantCulture);
            var message = new JsonObject
            {
                ["MessageId"] = email.Text("MessageId"),
                ["ThreadId"] = email.Text("ThreadId"),
                ["InReplyToId"] = email.Text("InReplyToId"),
                ["PolicyNumber"] = email.Text("PolicyNumber"),
                ["MessageSubject"] = email.Text("Subject"),
                ["MessageBody"] = text,
                ["CreatedDate"] = date.ToString("s", CultureInfo.InvariantCulture),
                ["UpdatedDate"] = date.ToString("s", CultureInfo.InvariantCulture),
                ["SenderName"] = email["Custom"].Text("SenderName"),
                ["OwnerName"] = email["Custom"].Text("OwnerName"),
                ["TransactionType"] = email["Custom"].Text("TransactionType"),
                ["From"] = email.Text("From"),
                ["To"] = email.Text("To"),
                ["Source"] = "AgentPortal",
                ["IsRead"] = true,
                ["AttachmentCount"] = email.Number("AttachmentCount"),
                ["Attachments"] = email["Attachments"]?.DeepClone()
            };
            store.Business[agent.UserName]["InboxMessages"].AsArray().Add(message);
            return new { MessageId = message.Text("MessageId"), SubmitStatus = true, Description = "Submitted" };
        }

        /// <summary>
        /// An inbox message as a case message: from the new business mailbox to the agent unless the agent sent it.
        /// </summary>
        private static JsonObject Message(JsonObject item, Agent agent) => new()
        {
            ["MessageId"] = item.Text("MessageId"),
            ["ThreadId"] = item.Text("ThreadId") ?? item.Text("MessageId"),
            ["InReplyToId"] = item.Text("InReplyToId"),
            ["PolicyNumber"] = item.Text("PolicyNumber"),
            ["Date"] = item.Text("CreatedDate"),
            ["Subject"] = item.Text("MessageSubject"),
            ["MessageTitle"] = item.Text("MessageSubject"),
            ["From"] = item.Text("From") ?? NEW_BUSINESS_MAILBOX,
            ["To"] = item.Text("To") ?? agent.Email,
            ["Source"] = item.Text("Source") ?? "HomeOffice",
            ["IsRead"] = item.Flag("IsRead"),
            ["AttachmentCount"] = item.Number("AttachmentCount"),
            ["Attachments"] = item["Attachments"]?.DeepClone(),
            ["BodyText"] = new JsonObject { ["HTMLData"] = item.Text("MessageBody") },
            ["Custom"] = new JsonObject { ["SenderName"] = item.Text("SenderName"), ["OwnerName"] = item.Text("OwnerName"), ["TransactionType"] = item.Text("TransactionType") }
        };
    }
}
