// Short example of the web API client library: signs up, signs in and makes a few calls.
// Run against the account API stand-in: dotnet run --project examples/WebApiClientExample -- http://127.0.0.1:5070/
using System;
using System.Linq;
using System.Threading.Tasks;
using Photon.Web.Api.Client;

class Program
{
    static async Task Main(string[] args)
    {
        // args[0] is the base address; without an argument this throws IndexOutOfRangeException
        // before any request, and the proxy is disposed when the block ends.
        using (var proxy = new Proxy(new Uri(args[0])))
        {
            var account = proxy.GetService<Account>();
            var support = proxy.GetService<Support>();
            // The N format gives 32 hex digits without hyphens, e.g. user-3f2a…@example.test, so
            // each run signs up a new address.
            string email = $"user-{Guid.NewGuid():N}@example.test";

            await account.PostAccountAsync(new NewAccount { Email = email, Password = "secret" });
            // The token returned for this email and password becomes ApiKey, and every account
            // call after this line runs with it set.
            account.ApiKey = await account.GetRememberTokenAsync(email, "secret");
            Console.WriteLine($"Signed up and in as {email}, api key {account.ApiKey}");

            await account.PostDetailsAsync(new AccountDetails { Email = email, Name = "Example User", Company = "Example Ltd", EmailAnnouncements = true });
            var details = await account.GetDetailsAsync();
            Console.WriteLine($"Details: {details.Name}, {details.Company}, {details.Email}");

            await account.PostGrindstoneTeamCloudSubscriptionAsync(new GrindstoneTeamCloudSubscription { Name = "Example team", Login = "example" });
            // Single() expects exactly one subscription, the one just posted for this new account,
            // and throws InvalidOperationException otherwise.
            var team = (await account.GetGrindstoneTeamCloudSubscriptionsAsync()).Single();
            Console.WriteLine($"Team subscription {team.Id}: {team.Name}, status {team.Status}");
            Console.WriteLine($"Valid card on file: {await account.GetHasValidCardOnFileAsync()}, billing events: {(await account.GetBillingHistoryAsync()).Count}");

            await support.InquiryAsync(new CustomerCaseDetails { CustomerEmail = email, CustomerName = details.Name, Area = "Billing", UserComment = "How do I add a card?" });
            Console.WriteLine("Support inquiry sent");

            // The licence code is requested for a random id; only ApiErrorException is caught, so
            // any other failure ends the run.
            try
            {
                await account.GetGrindstoneProLicenseCodeAsync(Guid.NewGuid());
            }
            catch (ApiErrorException e)
            {
                Console.WriteLine($"Licence code refused: {e.Message}");
            }
        }
    }
}
