// Stand-in for the account web API server that the client library (001-003) calls (not the real service):
// an in-memory ASP.NET Core minimal API on 127.0.0.1 answering every route of its Account and Support parts.
// Billing answers unpaid; the licence routes (licence code, device enrolment) always refuse.
// Run: dotnet run --project stubs/AccountApi -- PORT
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

var app = AccountApi.Server.Start(int.Parse(args[0]));
Console.WriteLine($"Account API stand-in listening on {app.Urls.First()}");
app.WaitForShutdown();

namespace AccountApi
{
    public class Account
    {
        public string Email, Password;
        public Guid RememberToken = Guid.NewGuid();
        public Guid? ResetToken;
        public JsonObject Details;
        public List<JsonObject> ProLicenses = new(), TeamSubscriptions = new(), TaskForceSubscriptions = new();
    }

    public record Mail(string To, string Kind, Guid Token);
    public record AnnouncementEntry(Guid Id, DateTime Instant, string Title, string Text);

    /// <summary>All the server keeps, in memory; tests read it and publish announcements here.</summary>
    public class Store
    {
        public List<Account> Accounts = new();
        public List<AnnouncementEntry> Announcements = new();
        public List<Mail> Outbox = new();
        public List<(string Kind, JsonObject Case)> Cases = new();
    }

    public static class Server
    {
        const string Refusal = "Licence refused: this server issues no licence codes and enrols no devices.";

        /// <summary>Builds and starts the server on 127.0.0.1:port (0 picks a free port, see app.Urls).</summary>
        public static WebApplication Start(int port)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton<Store>();
            var app = builder.Build();
            var s = app.Services.GetRequiredService<Store>();

            IResult Text(int status, string text) => Results.Text(text, statusCode: status);
            Account ByEmail(string email) => s.Accounts.Find(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
            IResult Auth(string apiKey, Func<Account, IResult> f)
            {
                lock (s)
                {
                    var a = s.Accounts.Find(x => Guid.TryParse(apiKey, out var k) && x.RememberToken == k);
                    return a == null ? Text(401, "The api_key is not valid.") : f(a);
                }
            }
            IResult Find(List<JsonObject> list, Guid id, Func<JsonObject, IResult> f)
            {
                var o = list.Find(x => (string)x["Id"] == id.ToString());
                return o == null ? Text(404, $"No subscription {id} on this account.") : f(o);
            }
            IResult Send(string email, string kind, Func<Account, Guid> token)
            {
                lock (s)
                {
                    var a = ByEmail(email);
                    if (a == null) return Text(404, $"No account for {email}.");
                    var m = new Mail(a.Email, kind, token(a));
                    s.Outbox.Add(m);
                    Console.WriteLine($"Mail to {m.To}: {m.Kind} token {m.Token}");
                    return Results.Ok();
                }
            }

            app.MapPost("account/", ([FromBody] JsonObject n) =>
            {
                string email = (string)n["Email"], password = (string)n["Password"];
                if (string.IsNullOrWhiteSpace(email) || string.IsNullOrEmpty(password)) return Text(400, "Email and password are required.");
                lock (s)
                {
                    if (ByEmail(email) != null) return Text(409, $"An account for {email} already exists.");
                    s.Accounts.Add(new Account { Email = email, Password = password });
                }
                return Results.Ok();
            });
            app.MapGet("account/", (string email, string password) =>
            {
                lock (s)
                {
                    var a = ByEmail(email);
                    return a == null || a.Password != password ? Text(401, "Wrong email or password.") : Results.Json(a.RememberToken);
                }
            });
            app.MapPost("account/sendConfirmation/", ([FromBody] string email) => Send(email, "confirmation", a => Guid.NewGuid()));
            app.MapPost("account/sendResetEmail/", ([FromBody] string email) => Send(email, "password reset", a => (a.ResetToken = Guid.NewGuid()).Value));
            app.MapPost("account/resetPassword/{tokenId}", (Guid tokenId, [FromBody] string password) =>
            {
                lock (s)
                {
                    var a = s.Accounts.Find(x => x.ResetToken == tokenId);
                    if (a == null) return Text(404, "The reset token is unknown or already used.");
                    if (string.IsNullOrEmpty(password)) return Text(400, "A password is required.");
                    (a.Password, a.ResetToken) = (password, null);
                    return Results.Ok();
                }
            });

            app.MapGet("account/details/", (string api_key) =>
                Auth(api_key, a => a.Details == null ? Text(404, "This account has no details yet.") : Results.Json(a.Details)));
            app.MapPost("account/details/", (string api_key, [FromBody] JsonObject d) =>
                Auth(api_key, a => { if (d == null) return Text(400, "Details cannot be empty."); a.Details = d; return Results.Ok(); }));
            app.MapGet("account/announcements/", (string api_key, int? start, int? count) =>
                Auth(api_key, a => Results.Json(s.Announcements.Skip(start ?? 0).Take(count ?? int.MaxValue).ToList())));

            app.MapGet("account/billingHistory/", (string api_key) => Auth(api_key, a => Results.Json(new object[0])));
            app.MapGet("account/hasValidCardOnFile/", (string api_key) => Auth(api_key, a => Results.Json(false)));

            app.MapGet("account/grindstoneProLicenses/", (string api_key) => Auth(api_key, a => Results.Json(a.ProLicenses)));
            app.MapPost("account/grindstoneProLicenses/", (string api_key, [FromBody] JsonObject l) =>
                Auth(api_key, a => { l["Id"] ??= Guid.NewGuid().ToString(); a.ProLicenses.Add(l); return Results.Json(l); }));
            app.MapGet("account/grindstoneProLicenses/{licenseId}/licenseCode/", () => Text(403, Refusal));
            app.MapPost("account/{email}/{password}/licensing/devices/enrollDevice/{deviceLicenseId}/{hardwareSignature}/", () => Text(403, Refusal));

            foreach (var (kind, team) in new[] { ("grindstoneTeamCloudSubscription", true), ("taskForceCloudSubscription", false) })
            {
                List<JsonObject> Subs(Account a) => team ? a.TeamSubscriptions : a.TaskForceSubscriptions;
                // Nothing is paid here, so billing would start today and a new subscription stays unpaid.
                app.MapGet($"account/billingStart/{kind}/", (string api_key) => Auth(api_key, a => Results.Json(DateTime.UtcNow.Date)));
                app.MapGet($"account/{kind}s/", (string api_key) => Auth(api_key, a => Results.Json(Subs(a))));
                app.MapGet($"account/{kind}s/{{id}}/", (string api_key, Guid id) => Auth(api_key, a => Find(Subs(a), id, o => Results.Json(o))));
                app.MapPost($"account/{kind}s/", (string api_key, [FromBody] JsonObject o) =>
                    Auth(api_key, a => { o["Id"] ??= Guid.NewGuid().ToString(); o["Status"] = "unpaid"; Subs(a).Add(o); return Results.Ok(); }));
                app.MapDelete($"account/{kind}s/{{id}}/", (string api_key, Guid id) =>
                    Auth(api_key, a => Find(Subs(a), id, o => { o["Status"] = "cancelling"; return Results.Ok(); })));
            }
            app.MapPost("account/grindstoneTeamCloudSubscriptions/{teamId}/admins/", (string api_key, Guid teamId, [FromBody] JsonObject admin) =>
                Auth(api_key, a => Find(a.TeamSubscriptions, teamId, o => { (o["Admins"] ??= new JsonArray()).AsArray().Add(admin); return Results.Ok(); })));

            foreach (var kind in new[] { "bug", "crash", "feature", "inquiry" })
                app.MapPost($"support/{kind}/", ([FromBody] JsonObject c) => { lock (s) s.Cases.Add((kind, c)); return Results.Ok(); });

            app.Start();
            return app;
        }
    }
}
