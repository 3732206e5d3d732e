// Stand-in for the preference and agent services: notification preferences that a save replaces and later
// reads return, mailing preferences likewise, the mobile number of the profile, the support desk's call-back
// requests, kept, and the writing agents (the downline) searched and paged.
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The preference and writing-agent endpoints.
    /// </summary>
    public static class PreferenceEndpoints
    {
        public static void Map(WebApplication app)
        {
            app.MapPost("/app-agent-appservice/v1/ispreferenceavailable", (HttpRequest request, Store store) =>
                store.SignedInAgent(request) is Agent agent ? Results.Json(store.Business[agent.UserName]?["Preferences"] != null) : Answers.Unauthorized());

            app.MapGet("/app-agent-appservice/v1/notifications/{userId}/getuserpreferences", (string userId, HttpRequest request, Store store) =>
            {
                // The notification preferences are the signed-in agent's own, also while acting for another.
                Agent agent = store.SignedInAgent(request);
                return agent == null ? Answers.Unauthorized() : Results.Json(store.Business[agent.UserName]?["Preferences"]);
            });

            app.MapPost("/app-agent-appservice/v1/notifications/addupdateuserpreferences", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.SignedInAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                if (string.IsNullOrWhiteSpace(body.Text("MobileNo")))
                {
                    return Answers.Error(400, "A mobile number is required for text alerts.");
                }

                var saved = (JsonObject)store.Business[agent.UserName]["Preferences"];
                Merge(saved["NotificationPreferences"]["Category"].AsArray(), body?["NotificationPreferences"]?["Category"] as JsonArray);
                saved["MobileNo"] = body.Text("MobileNo");
                saved["UserConfirmed"] = body.Flag("UserConfirmed");
                return Results.Json(true);
            });

            app.MapPost("/app-agent-appservice/v1/callbacknotifications/updatenotification", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is null)
                {
                    return Answers.Unauthorized();
                }

                if (new[] { "UserName", "ContactNumber", "TimeSlot", "Description" }.Any(name => string.IsNullOrWhiteSpace(body.Text(name))))
                {
                    return Answers.Error(400, "The call-back request is missing its contact number, time or description.");
                }

                store.Callbacks.Enqueue(body.AsObject());
                return Results.Json("true");
            });

            app.MapPost("/app-agent-appservice/v1/getmailingpreferences", (HttpRequest request, Store store) =>
                store.ActingAgent(request) is Agent agent ? Results.Json(store.BusinessOf(agent, "MailingPreferences")) : Answers.Unauthorized());

            app.MapPost("/app-agent-appservice/v1/updatemailingpreferences", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> saved = store.BusinessOf(agent, "MailingPreferences").SelectMany(agency => agency["Preferences"].AsArray().Select(item => item.AsObject())).ToList();
                foreach (JsonNode preference in body.AsArray())
                {
                    JsonObject match = saved.FirstOrDefault(item => item.Text("AgentNumber") == preference.Text("AgentNumber") && item.Text("AgencyNumber") == preference.Text("AgencyNumber"));
                    if (match == null)
                    {
                        return Answers.Error(404, "The agent number is not in this agency.");
                    }

                    match["MailingPreference"] = preference["MailingPreference"]?.DeepClone();
                }

                return Results.Json(body);
            });

            app.MapPost("/app-agent-enterprise/v1/updateagentprofile", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (store.ActingAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                string mobile = body.Text("MobilePhone");
                if (string.IsNullOrWhiteSpace(mobile) || mobile.Count(char.IsDigit) < 10)
                {
                    return Answers.Error(400, "A valid mobile number is required.");
                }

                JsonArray contacts = agent.Profile["Contacts"] as JsonArray ?? (JsonArray)(agent.Profile["Contacts"] = new JsonArray());
                JsonNode contact = contacts.FirstOrDefault(item => item.Text("ContactType") == "MobilePhone");
                if (contact == null)
                {
                    contacts.Add(new JsonObject { ["ContactType"] = "MobilePhone", ["ContactInfo"] = mobile });
                }
                else
                {
                    contact["ContactInfo"] = mobile;
                }

                return Results.Json(new { content = new { transactionid = Guid.NewGuid().ToString(), success = true }, status = new { message = "The profile is updated.", code = 200 } });
            });

            app.MapGet("/app-agent-enterprise/v1/writingagents", (int? pageindex, string filterText, HttpRequest request, Store store) =>
            {
                if (store.SignedInAgent(request) is not Agent agent)
                {
                    return Answers.Unauthorized();
                }

                List<JsonObject> downline = agent.DownlineAgents.Where(store.Agents.ContainsKey).Select(name => store.Agents[name].Profile)
                    .Where(profile => string.IsNullOrWhiteSpace(filterText) || profile["ProfileInfo"].Text("FullName").Contains(filterText, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(profile => profile["ProfileInfo"].Text("LastName"))
                    .ToList();
                return Results.Json(new
                {
                    TotalNumberOfRecords = downline.Count.ToString(),
                    WritingAgentList = downline.Skip(Math.Max((pageindex ?? 1) - 1, 0) * 20).Take(20)
                        .Select(profile => new { FullName = profile["ProfileInfo"].Text("FullName"), UserId = profile.Text("UserName") })
                });
            });
        }

        /// <summary>
        /// Saves the agent's choices the app sends, each item's channels and frequency, into the saved
        /// notifications of its category: the titles, texts and which channels show stay the services', and an item not sent
        /// keeps its choices. A frequency of 0 is none sent.
        /// </summary>
        private static void Merge(JsonArray saved, JsonArray sent)
        {
            // An item is its category's: the same subtype id may stand in two categories.
            foreach ((JsonNode category, JsonNode item) in sent?.SelectMany(category => (category["NotificationSubCategory"]?.AsArray() ?? new JsonArray()).Select(item => (category, item))) ?? Enumerable.Empty<(JsonNode, JsonNode)>())
            {
                JsonNode savedOptin = saved.Where(savedCategory => savedCategory.Number("NotificationTypeId") == category.Number("NotificationTypeId"))
                    .SelectMany(savedCategory => savedCategory["NotificationSubCategory"].AsArray())
                    .FirstOrDefault(existing => existing.Number("NotificationSubTypeId") == item.Number("NotificationSubTypeId"))?["Optin"];
                if (savedOptin == null || item["Optin"] is not JsonNode optin)
                {
                    continue;
                }

                savedOptin["IsEmailSelected"] = optin.Flag("IsEmailSelected");
                savedOptin["IsSMSSelected"] = optin.Flag("IsSMSSelected");
                if (optin.Number("Frequency") > 0)
                {
                    savedOptin["Frequency"] = optin.Number("Frequency");
                }
            }
        }
    }
}
