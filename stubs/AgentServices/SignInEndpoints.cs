// Stand-in for the sign-in service: tokens for the password and refresh-token grants, MFA contacts and
// passcodes (shown only in this service's log), forgotten user names and passwords, password changes.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace AgentServices
{
    /// <summary>
    /// The sign-in service's endpoints.
    /// </summary>
    public static class SignInEndpoints
    {
        public const string WRONG_PASSWORD = "The User ID or Password that you entered is incorrect. Please try logging in again.";
        public const string ACCOUNT_DISABLED = "We're sorry, your account has been disabled. Please contact our help desk at 1-800-555-0100.";

        public static void Map(RouteGroupBuilder signIn)
        {
            signIn.MapPost("/oauth/token", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                Agent agent;
                if (body.Text("grant_type") == "refresh_token")
                {
                    if (!store.RefreshTokens.TryGetValue(body.Text("refresh_token") ?? string.Empty, out agent))
                    {
                        return Answers.Error(403, WRONG_PASSWORD);
                    }
                }
                else if (!store.Agents.TryGetValue(body.Text("username") ?? string.Empty, out agent) || agent.Password != body.Text("password"))
                {
                    return Answers.Error(403, WRONG_PASSWORD);
                }

                if (agent.Disabled)
                {
                    return Answers.Error(403, ACCOUNT_DISABLED);
                }

                string accessToken = NewToken(), refreshToken = NewToken();
                store.AccessTokens[accessToken] = agent;
                store.RefreshTokens[refreshToken] = agent;
                return Results.Json(new Dictionary<string, string>
                {
                    { "access_token", accessToken },
                    { "refresh_token", refreshToken },
                    { "id_token", IdToken(agent) },
                    { "expires_in", "86400" },
                    { "token_type", "Bearer" }
                });
            });

            signIn.MapPost("/mfa/contacts", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                return store.Agents.TryGetValue(body.Text("Uid") ?? string.Empty, out Agent agent) && !agent.Disabled
                    ? Results.Json(ContactInfo(agent))
                    : Answers.Error(404, "No contact information was found for this user.");
            });

            signIn.MapPost("/fp/contacts", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                return store.Agents.TryGetValue(body.Text("UserName") ?? string.Empty, out Agent agent) && !agent.Disabled
                       && string.Equals(agent.Email, body.Text("Email"), StringComparison.OrdinalIgnoreCase)
                    ? Results.Json(ContactInfo(agent))
                    : Answers.Error(404, "We could not find an account with that user name and email address.");
            });

            signIn.MapPost("/mfa/sendcode", async (HttpRequest request, Store store, ILogger<Store> logger) =>
            {
                JsonNode body = await Store.ReadBody(request);
                string contactId = body?["DeliverTo"]?["DeliveryMethod"]?[0]?.Text("Id");
                if (!store.Agents.TryGetValue(body.Text("Username") ?? string.Empty, out Agent agent)
                    || agent.MfaContacts.FirstOrDefault(c => c.Text("Id") == contactId) is not JsonObject contact)
                {
                    return Answers.Error(400, "The passcode could not be sent.");
                }

                string passcode = RandomNumberGenerator.GetInt32(0, 1_000_000).ToString("D6");
                store.Passcodes[agent.UserName] = passcode;
                logger.LogInformation("Passcode for {User} sent to {Contact}: {Passcode}", agent.UserName, contact.Text("Contact"), passcode);
                return Results.Json("Passcode sent");
            });

            signIn.MapPost("/mfa/validatecode", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                return Results.Json(IsPasscode(store, body.Text("Username"), body.Text("VerificationCode")));
            });

            signIn.MapPost("/forgotusername", async (HttpRequest request, Store store, ILogger<Store> logger) =>
            {
                JsonNode body = await Store.ReadBody(request);
                Agent agent = store.Agents.Values.FirstOrDefault(a => string.Equals(a.LastName, body.Text("LastName"), StringComparison.OrdinalIgnoreCase)
                                                                   && string.Equals(a.Email, body.Text("Email"), StringComparison.OrdinalIgnoreCase));
                if (agent == null)
                {
                    return Answers.Error(404, "We could not find an account matching the information you provided.");
                }

                logger.LogInformation("User name {User} sent to {Email}", agent.UserName, agent.Email);
                return Results.Json("Your user name has been sent to your email address.");
            });

            signIn.MapPost("/resetpassword", async (HttpRequest request, Store store) =>
            {
                JsonNode body = await Store.ReadBody(request);
                if (!IsPasscode(store, body.Text("Username"), body.Text("VerificationCode")) || !store.Agents.TryGetValue(body.Text("Username"), out Agent agent))
                {
                    return Answers.Error(400, "The passcode is not valid. Please request a new one.");
                }

                store.Passcodes.TryRemove(agent.UserName, out _);
                agent.Password = body.Text("Password");
                agent.LastPasswordReset = DateTime.UtcNow;
                return Results.Json("Your password has been reset.");
            });

            signIn.MapPost("/changepassword", async (HttpRequest request, Store store) =>
            {
                Agent agent = store.SignedInAgent(request);
                JsonNode body = await Store.ReadBody(request);
                if (agent == null)
                {
                    return Answers.Unauthorized();
                }

                if (agent.Password != body.Text("CurrentPassword"))
                {
                    return Answers.Error(400, "The current password you entered is incorrect.");
                }

                agent.Password = body.Text("NewPassword");
                agent.LastPasswordReset = DateTime.UtcNow;
                return Results.Json("Your password has been changed.");
            });
        }

        private static bool IsPasscode(Store store, string username, string passcode)
        {
            return !string.IsNullOrEmpty(passcode) && store.Passcodes.TryGetValue(username ?? string.Empty, out string sent) && sent == passcode;
        }

        private static string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24));

        private static object ContactInfo(Agent agent)
        {
            return new { IsSelected = 0, DeliveryMethod = agent.MfaContacts.Select(c => new { Id = c.Text("Id"), Type = c.Text("Type"), Contact = Mask(c.Text("Contact")), HashedContact = c.Text("Id") }) };
        }

        private static string Mask(string contact)
        {
            int at = contact.IndexOf('@');
            return at > 0 ? $"{contact[0]}***{contact[at..]}" : $"***-***-{contact[^4..]}";
        }

        /// <summary>
        /// An unsigned ID token (a JWT) with the agent's claims.
        /// </summary>
        private static string IdToken(Agent agent)
        {
            static string Encode(object value) => Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(value)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

            var claims = new Dictionary<string, string>
            {
                { "nickname", agent.UserName },
                { "email", agent.Email },
                { "http://mellelia.com/claims/country", "US" },
                { "http://mellelia.com/claims/city", "Des Moines" },
                { "http://mellelia.com/claims/ip", "127.0.0.1" },
                { "http://mellelia.com/claims/lastPasswordReset", agent.LastPasswordReset.ToString("o") }
            };

            return $"{Encode(new { alg = "none", typ = "JWT" })}.{Encode(claims)}.";
        }
    }
}
