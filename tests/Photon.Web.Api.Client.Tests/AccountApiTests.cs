/*
 * Integration tests that drive the Photon.Web.Api.Client proxy against an account API server
 * running in the same process. One StandIn fixture starts the server once, and all tests in
 * AccountApiTests share it. Each test builds a Proxy on the server's base address, takes its
 * Account or Support part and makes real HTTP calls. Results are checked in two ways: from the
 * client's return values and exceptions, and by reading the server's Store (outbox, announcements,
 * cases) directly. Because the Store is shared, tests single out their own data by a unique email
 * or tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using AccountApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Photon.Web.Api.Client;
using Xunit;

namespace Photon.Web.Api.Client.Tests
{
    /// <summary>The account API stand-in, started in-process on a free loopback port, shared by the tests.</summary>
    public sealed class StandIn : IDisposable
    {
        public readonly WebApplication App = Server.Start(0);
        public Store Store => App.Services.GetRequiredService<Store>();
        public Uri BaseAddress => new Uri(App.Urls.First() + "/");
        /// <summary>
        /// Blocks until the server has stopped, so the fixture is fully torn down when xUnit
        /// disposes it after the class's tests.
        /// </summary>
        public void Dispose() => App.StopAsync().Wait();
    }

    public class AccountApiTests : IClassFixture<StandIn>
    {
        readonly StandIn server;
        public AccountApiTests(StandIn server) => this.server = server;

        /// <summary>
        /// Makes a new account and signs it in. The remember token returned for the credentials
        /// becomes ApiKey, which the later calls rely on; A10 shows that a wrong key is refused.
        /// </summary>
        async Task<(Proxy proxy, Account account, string email)> SignedInAsync(string email = null, string password = "pw")
        {
            var proxy = new Proxy(server.BaseAddress);
            var account = proxy.GetService<Account>();
            // A GUID in the default address gives each test its own account in the shared Store.
            email ??= $"u{Guid.NewGuid():N}@example.test";
            await account.PostAccountAsync(new NewAccount { Email = email, Password = password });
            account.ApiKey = await account.GetRememberTokenAsync(email, password);
            return (proxy, account, email);
        }

        [Fact] // A1
        public void GetService_HandsOutOneCachedPartPerType_SharingOneClient()
        {
            using var proxy = new Proxy(server.BaseAddress);
            var account = proxy.GetService<Account>();
            var support = proxy.GetService<Support>();
            Assert.Same(account, proxy.GetService<Account>());
            Assert.Same(support, proxy.GetService<Support>());
            // Reads the non-public Client field of ProxyPartBase to compare the two parts'
            // clients. If that field is renamed, GetField returns null and the test fails with a
            // NullReferenceException.
            var client = typeof(ProxyPartBase).GetField("Client", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Same(client.GetValue(account), client.GetValue(support));
        }

        [Fact] // A2, and the query string encoding of odd characters in email and password
        public async Task SignUp_SignIn_Confirm_AndResetPassword()
        {
            // The space, '+', '&', '=', '?', '#', '/' and '%' in the email and password would
            // break a query string if sent raw, so sign-up and sign-in only round-trip if the
            // client encodes them.
            var (_, account, email) = await SignedInAsync($"a b+c&d{Guid.NewGuid():N}@example.test", "p=&?#/ %");
            Assert.NotEqual(Guid.Empty, account.ApiKey);
            Assert.Equal(account.ApiKey, await account.GetRememberTokenAsync(email, "p=&?#/ %"));

            await account.SendConfirmationAsync(email);
            await account.SendResetEmailAsync(email);
            // Filtering by this test's email leaves out mail sent by other tests to the shared
            // outbox. The kinds come back in the order the two calls were made.
            var mails = server.Store.Outbox.Where(m => m.To == email).ToList();
            Assert.Equal(new[] { "confirmation", "password reset" }, mails.Select(m => m.Kind));

            // mails[1] is the password-reset mail, and its token allows the reset. Afterwards the
            // same remember token comes back for the new password, and the old password is
            // refused.
            await account.ResetPasswordAsync(mails[1].Token, "new");
            Assert.Equal(account.ApiKey, await account.GetRememberTokenAsync(email, "new"));
            var e = await Assert.ThrowsAsync<ApiErrorException>(() => account.GetRememberTokenAsync(email, "p=&?#/ %"));
            Assert.Equal("Wrong email or password.", e.Message);
        }

        [Fact] // A3
        public async Task Details_PostedThenRead()
        {
            var (_, account, email) = await SignedInAsync();
            await account.PostDetailsAsync(new AccountDetails { Email = email, Name = "N", Company = "C", EmailCharges = true });
            var details = await account.GetDetailsAsync();
            // EmailPayments was never posted, so it is expected to stay false.
            Assert.Equal((email, "N", "C", true, false), (details.Email, details.Name, details.Company, details.EmailCharges, details.EmailPayments));
        }

        [Fact] // A4; a null count is left out of the query (NotNullAdd), so the rest of the list comes back
        public async Task Announcements_PagedByStartAndCount()
        {
            var (_, account, _) = await SignedInAsync();
            // No other test in this class adds announcements, so the store holds exactly these
            // three, T0 to T2.
            for (int i = 0; i < 3; i++)
                server.Store.Announcements.Add(new AnnouncementEntry(Guid.NewGuid(), DateTime.UtcNow, $"T{i}", $"text {i}"));

            // start is zero-based: start 1 with count 1 skips T0 and gives only T1. start 1 with
            // no count gives T1 and T2, and no arguments give all three.
            Assert.Equal(new[] { "T1" }, (await account.GetAnnouncementsAsync(1, 1)).Select(a => a.Title));
            Assert.Equal(new[] { "T1", "T2" }, (await account.GetAnnouncementsAsync(start: 1)).Select(a => a.Title));
            Assert.Equal(3, (await account.GetAnnouncementsAsync()).Count);
        }

        [Fact] // A5
        public async Task Billing_AnswersUnpaid()
        {
            var (_, account, _) = await SignedInAsync();
            Assert.Empty(await account.GetBillingHistoryAsync());
            Assert.False(await account.GetHasValidCardOnFileAsync());
            // Both sides are compared as UTC dates, so the local time zone cannot shift the day.
            Assert.Equal(DateTime.UtcNow.Date, (await account.GetBillingStartGrindstoneTeamCloudSubscriptionAsync()).ToUniversalTime().Date);
            Assert.Equal(DateTime.UtcNow.Date, (await account.GetBillingStartTaskForceCloudSubscriptionAsync()).ToUniversalTime().Date);
        }

        [Fact] // A6: licences are listed and posted, but the licence code is refused with the server's text
        public async Task ProLicenses_PostAndList_CodeRefused()
        {
            var (_, account, _) = await SignedInAsync();
            var posted = await account.PostGrindstoneProLicenseAsync(new GrindstoneProLicense { HardwareSignature = "hw" });
            // Id is nullable, and the server is expected to fill it in on post.
            Assert.NotNull(posted.Id);
            Assert.Equal(posted.Id, (await account.GetGrindstoneProLicensesAsync()).Single().Id);
            var e = await Assert.ThrowsAsync<ApiErrorException>(() => account.GetGrindstoneProLicenseCodeAsync(posted.Id.Value));
            Assert.StartsWith("Licence refused", e.Message);
        }

        [Fact] // A7
        public async Task EnrollDevice_IsRefused()
        {
            var (_, account, email) = await SignedInAsync();
            // This refusal is expected as a plain HttpRequestException, not the ApiErrorException
            // that the other refused calls raise.
            await Assert.ThrowsAsync<HttpRequestException>(() => account.Licensing_Devices_EnrollDevice(email, "pw", Guid.NewGuid(), "hw/sig"));
        }

        [Fact] // A8
        public async Task TeamSubscriptions_PostGetAdminDelete()
        {
            var (_, account, _) = await SignedInAsync();
            await account.PostGrindstoneTeamCloudSubscriptionAsync(new GrindstoneTeamCloudSubscription { Name = "team", Login = "login" });
            var id = (await account.GetGrindstoneTeamCloudSubscriptionsAsync()).Single().Id.Value;
            await account.PostGrindstoneTeamCloudSubscriptionAdminAsync(id, new GrindstoneTeamCloudSubscriptionAdmin { Email = "admin@example.test" });
            var team = await account.GetGrindstoneTeamCloudSubscriptionAsync(id);
            // A newly posted team starts as "unpaid".
            Assert.Equal(("team", "login", "unpaid"), (team.Name, team.Login, team.Status));
            Assert.Equal("admin@example.test", team.Admins.Single().Email);
            // Deleting does not remove the team: the next read still succeeds and shows the status
            // "cancelling".
            await account.DeleteGrindstoneTeamCloudSubscriptionAsync(id);
            Assert.Equal("cancelling", (await account.GetGrindstoneTeamCloudSubscriptionAsync(id)).Status);
        }

        [Fact] // A9
        public async Task TaskForceSubscriptions_PostGetDelete()
        {
            var (_, account, _) = await SignedInAsync();
            await account.PostTaskForceCloudSubscriptionAsync(new TaskForceCloudSubscription { Name = "force" });
            var id = (await account.GetTaskForceCloudSubscriptionsAsync()).Single().Id.Value;
            Assert.Equal("force", (await account.GetTaskForceCloudSubscriptionAsync(id)).Name);
            // As with teams, deleting leaves the subscription readable, with the status
            // "cancelling".
            await account.DeleteTaskForceCloudSubscriptionAsync(id);
            Assert.Equal("cancelling", (await account.GetTaskForceCloudSubscriptionAsync(id)).Status);
        }

        [Fact] // A10: an error answer with a body throws ApiErrorException carrying the body's text
        public async Task FailedCalls_ThrowApiErrorExceptionWithServerText()
        {
            var (proxy, account, _) = await SignedInAsync();
            var id = Guid.NewGuid();
            // A random id matches no subscription on this account, so the server's error text,
            // with the id in it, becomes the exception message.
            var e = await Assert.ThrowsAsync<ApiErrorException>(() => account.GetTaskForceCloudSubscriptionAsync(id));
            Assert.Equal($"No subscription {id} on this account.", e.Message);
            // A random Guid is a key that no account holds, so even a plain read of details is
            // refused.
            account.ApiKey = Guid.NewGuid();
            e = await Assert.ThrowsAsync<ApiErrorException>(() => account.GetDetailsAsync());
            Assert.Equal("The api_key is not valid.", e.Message);
        }

        [Fact] // A11
        public async Task SupportCases_ReachTheServer()
        {
            // No ApiKey is set here; the Support calls are expected to reach the server without
            // signing in.
            var support = new Proxy(server.BaseAddress).GetService<Support>();
            var tag = Guid.NewGuid().ToString();
            var details = new CustomerCaseDetails { CustomerEmail = "c@example.test", Area = "UI", UserComment = tag };
            await support.BugAsync(details);
            await support.FeatureAsync(details);
            await support.InquiryAsync(details);
            await support.CrashAsync(new CrashCaseDetails { StackTrace = "at X()", UserComment = tag });
            // The GUID tag picks out this test's cases from the shared Store. The expected order
            // bug, feature, inquiry, crash follows the order of the calls, so cases[3] is the
            // crash and cases[0] the bug.
            var cases = server.Store.Cases.Where(c => (string)c.Case["UserComment"] == tag).ToList();
            Assert.Equal(new[] { "bug", "feature", "inquiry", "crash" }, cases.Select(c => c.Kind));
            Assert.Equal("at X()", (string)cases[3].Case["StackTrace"]);
            Assert.Equal("UI", (string)cases[0].Case["Area"]);
        }

        [Fact] // The query helpers the calls rest on: null values skipped by NotNullAdd, encoding by ToQueryString
        public void QueryHelpers_SkipNullsAndEncode()
        {
            var query = new Dictionary<string, object> { { "a", "x y" } };
            query.NotNullAdd("skipped", null);
            query.NotNullAdd("n", (object)5);
            // Worked example: "x y" is encoded with a '+' for the space, the null value is never
            // added, and 5 becomes "5", giving "?a=x+y&n=5".
            Assert.Equal("?a=x+y&n=5", query.ToQueryString());
            // '&' and '=' are percent-encoded as %26 and %3D, and a null string value still writes
            // its key with an empty value ("b=").
            Assert.Equal("?a=%26%3D&b=", new Dictionary<string, string> { { "a", "&=" }, { "b", null } }.ToQueryString());
            // An empty dictionary gives an empty string, with no leading '?'.
            Assert.Equal("", new Dictionary<string, object>().ToQueryString());
        }
    }
}
