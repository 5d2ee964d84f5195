/*
 * Wraps the account endpoints of a web API as async methods that each build a relative URL, send
 * one request through the shared client and turn the response into a typed result or an exception.
 * Most calls append an api_key query parameter taken from ApiKey, so that property must be set
 * before them. Device enrollment, the remember token, account creation, password reset and the two
 * email calls send credentials, a token or an email instead. Every call except device enrollment
 * passes its response to AssertSuccessAsync before reading the body, so a failed status with a
 * body becomes ApiErrorException. Each response is disposed after its body is deserialized.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

using Newtonsoft.Json;

namespace Photon.Web.Api.Client
{
    /// <summary>
    /// Holds no state of its own besides ApiKey; the HttpClient goes to ProxyPartBase and requests
    /// here go out through its Client member, so one instance can serve many calls.
    /// </summary>
    public class Account : ProxyPartBase
    {
        public Account(HttpClient client) : base(client) { }

        /// <summary>
        /// Read again each time a request URL is built, so changing it affects only later calls;
        /// the key is sent as api_key by every method that acts on an existing account.
        /// </summary>
        public Guid ApiKey { get; set; }

        /// <summary>
        /// Returns the activation code together with a flag taken from the status code. Email,
        /// password and hardware signature are URL-encoded so characters such as '/' or '@' stay
        /// inside a single path segment, and the Guid is written as its standard hyphenated text.
        /// </summary>
        public async Task<(string activationCode, bool isNew)> Licensing_Devices_EnrollDevice(string email, string password, Guid deviceLicenseId, string hardwareSignature)
        {
            HttpResponseMessage response =
                await Client.SendAsync(new HttpRequestMessage(
                    method: HttpMethod.Post,
                    requestUri: $@"account/{WebUtility.UrlEncode(email)}/{WebUtility.UrlEncode(password)}/licensing/devices/enrollDevice/{deviceLicenseId}/{WebUtility.UrlEncode(hardwareSignature)}/"
                    )
                    ).ConfigureAwait(false);

            // The try starts after SendAsync, so a transport failure throws before any response
            // exists and there is nothing to dispose.
            try
            {
                // Unlike the other calls, this one does not read an error body: any status outside
                // 200-299 throws HttpRequestException here.
                response.EnsureSuccessStatusCode();

                // The body is deserialized by the content's formatter as a single string, so the
                // server must send a string value.
                var activationCode = await response.Content.ReadAsAsync<string>();

                // isNew compares the status with 304 NotModified; for example, a 200 or 201
                // response gives isNew true.
                return (
                    activationCode,
                    isNew: (response.StatusCode != HttpStatusCode.NotModified)
                    );
            }
            finally
            {
                // Disposes the response on the return path and on both throwing paths above, which
                // the using blocks elsewhere do automatically.
                response?.Dispose();
            }
        }

        /// <summary>
        /// Prefers the server's own error text over a bare status exception. Example: a 400
        /// response with body "Invalid email" throws ApiErrorException carrying that text, while a
        /// 500 with an empty body throws HttpRequestException from the final line.
        /// </summary>
        protected async Task AssertSuccessAsync(HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode)
            {
                // The body is read only on failure, so successful responses keep their content
                // unread for the caller to deserialize.
                string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // A null, empty or whitespace body falls through to the status-code check below.
                if (!string.IsNullOrWhiteSpace(content))
                    throw new ApiErrorException(content);
            }

            // On success this does nothing. On failure it is reached only when the body was blank,
            // and it throws HttpRequestException.
            response.EnsureSuccessStatusCode();
        }


        /// <summary>
        /// Marks a Grindstone Team subscription for cancellation.
        /// </summary>
        public async Task DeleteGrindstoneTeamCloudSubscriptionAsync(Guid id)
        {
            // Sends DELETE with the subscription id as a path segment and the key in the query
            // string. There is no result body, so success simply means no exception was thrown.
            using (HttpResponseMessage response = await Client.SendAsync(
                new HttpRequestMessage(
                    method: HttpMethod.Delete,
                    requestUri: $"account/grindstoneTeamCloudSubscriptions/{id}/{new Dictionary<string, object> { { "api_key", ApiKey } }.ToQueryString()}"
                )
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                // Any failed status throws here before the using block disposes the response.
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Marks a Task Force subscription for cancellation.
        /// </summary>
        public async Task DeleteTaskForceCloudSubscriptionAsync(Guid id)
        {
            // Same request shape as the team deletion above, aimed at the other subscription
            // collection.
            using (HttpResponseMessage response = await Client.SendAsync(
                new HttpRequestMessage(
                    method: HttpMethod.Delete,
                    requestUri: $"account/taskForceCloudSubscriptions/{id}/{new Dictionary<string, object> { { "api_key", ApiKey } }.ToQueryString()}"
                )
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns all announcements.
        /// </summary>
        public async Task<IReadOnlyList<Announcement>> GetAnnouncementsAsync(int? start = null, int? count = null)
        {
            // api_key is always added. The paging values are offered to NotNullAdd with keys built
            // by nameof, so renaming start or count would also rename the query keys sent to the
            // server.
            var query = new Dictionary<string, object> { { "api_key", ApiKey } };
            query.NotNullAdd(nameof(start), start);
            query.NotNullAdd(nameof(count), count);

            // The query string follows the trailing slash of the path; the response is checked
            // before its body is read.
            using (HttpResponseMessage response = await Client.GetAsync($"account/announcements/{query.ToQueryString()}").ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                // Deserialized as a List and returned as IReadOnlyList, which List implements, so
                // callers cannot add items through the returned type.
                return await response.Content.ReadAsAsync<List<Announcement>>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns a list of balance events (charges or payments).
        /// </summary>
        public async Task<IReadOnlyList<BalanceEvent>> GetBillingHistoryAsync()
        {
            // Takes no arguments: the account whose history is returned is chosen only by the
            // api_key query value.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/billingHistory/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<List<BalanceEvent>>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns the billing start date for a Grindstone Team subscription.
        /// </summary>
        public async Task<DateTime> GetBillingStartGrindstoneTeamCloudSubscriptionAsync()
        {
            // Reads a single DateTime value from the body after the status check.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/billingStart/grindstoneTeamCloudSubscription/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<DateTime>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns the billing start date for a Task Force subscription.
        /// </summary>
        public async Task<DateTime> GetBillingStartTaskForceCloudSubscriptionAsync()
        {
            // Same as the method above, for the other subscription kind's billing-start endpoint.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/billingStart/taskForceCloudSubscription/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<DateTime>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns the account details.
        /// </summary>
        public async Task<AccountDetails> GetDetailsAsync()
        {
            // This path is the same one PostDetailsAsync posts to; only the HTTP method differs.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/details/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<AccountDetails>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns the license code of a Grindstone Pro license.
        /// </summary>
        public async Task<string> GetGrindstoneProLicenseCodeAsync(Guid licenseId)
        {
            // The license id picks the license in the path, and the code is read back as a single
            // string value.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/grindstoneProLicenses/{licenseId}/licenseCode/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<string>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns the Grindstone Pro licenses on the account.
        /// </summary>
        public async Task<IReadOnlyList<GrindstoneProLicense>> GetGrindstoneProLicensesAsync()
        {
            // Returns the whole collection; no paging parameters are sent.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/grindstoneProLicenses/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<List<GrindstoneProLicense>>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns Grindstone Team subscription.
        /// </summary>
        public async Task<GrindstoneTeamCloudSubscription> GetGrindstoneTeamCloudSubscriptionAsync(Guid id)
        {
            // The id is a path segment before the query string; a missing subscription surfaces
            // through AssertSuccessAsync rather than as a null result, as long as the server
            // answers with a failure status.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/grindstoneTeamCloudSubscriptions/{id}/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<GrindstoneTeamCloudSubscription>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns a list of account Grindstone Team subscriptions.
        /// </summary>
        public async Task<IReadOnlyList<GrindstoneTeamCloudSubscription>> GetGrindstoneTeamCloudSubscriptionsAsync()
        {
            // Lists the account's team subscriptions, deserialized as a List and returned
            // read-only.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/grindstoneTeamCloudSubscriptions/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<List<GrindstoneTeamCloudSubscription>>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns true if any credit card on file for the account is valid, false otherwise.
        /// </summary>
        public async Task<bool> GetHasValidCardOnFileAsync()
        {
            // The body must deserialize to a JSON boolean; any other value makes ReadAsAsync throw
            // instead of returning false.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/hasValidCardOnFile/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<bool>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns Task force subscription.
        /// </summary>
        public async Task<TaskForceCloudSubscription> GetTaskForceCloudSubscriptionAsync(Guid id)
        {
            // Fetches one subscription of the second kind by id, in the same way as the team
            // lookup above.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/taskForceCloudSubscriptions/{id}/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<TaskForceCloudSubscription>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns a list of account task force subscriptions.
        /// </summary>
        public async Task<IReadOnlyList<TaskForceCloudSubscription>> GetTaskForceCloudSubscriptionsAsync()
        {
            // Lists the account's subscriptions of the second kind, with no paging.
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/taskForceCloudSubscriptions/{new Dictionary<string, object> {{ "api_key", ApiKey }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<List<TaskForceCloudSubscription>>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Trades email and password for a token Guid and sends no api_key. Unlike enrollment, the
        /// credentials are passed to ToQueryString as query values instead of being URL-encoded
        /// into path segments.
        /// </summary>
        public async Task<Guid> GetRememberTokenAsync(string email, string password)
        {
            using (HttpResponseMessage response = await Client.GetAsync(
                $"account/{new Dictionary<string, object> {{ "email", email }, { "password", password }}.ToQueryString()}"
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<Guid>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Creates a new Grindstone account.
        /// </summary>
        /// <param name="newAccount">Required.</param>
        public async Task PostAccountAsync(NewAccount newAccount)
        {
            // Needs no api_key because it creates the account; newAccount is serialized as the
            // JSON request body.
            using (HttpResponseMessage response =
                await Client.PostAsJsonAsync("account/", newAccount).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Creates a new set of account details.
        /// If this account does not have details this will create a new set of account details,
        /// otherwise this will update the existing details.
        /// </summary>
        /// <param name="accountDetails">Cannot be empty</param>
        public async Task PostDetailsAsync(AccountDetails accountDetails)
        {
            // Posts to the same path GetDetailsAsync reads from, with the details object as the
            // JSON body and the key in the query string.
            using (HttpResponseMessage response = await Client.PostAsJsonAsync(
                $"account/details/{new Dictionary<string, object> { { "api_key", ApiKey } }.ToQueryString()}",
                accountDetails
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Returns the license the server sends back after the post, not the argument, so any
        /// values the server fills in reach the caller.
        /// </summary>
        public async Task<GrindstoneProLicense> PostGrindstoneProLicenseAsync(GrindstoneProLicense license)
        {
            using (HttpResponseMessage response = await Client.PostAsJsonAsync(
                $"account/grindstoneProLicenses/{new Dictionary<string, object> { { "api_key", ApiKey } }.ToQueryString()}",
                license
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);

                return await response.Content.ReadAsAsync<GrindstoneProLicense>()
                    .ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Uploads and creates a new Grindstone Team subscription.
        /// </summary>
        /// <param name="subscription">Cannot be empty.</param>
        public async Task PostGrindstoneTeamCloudSubscriptionAsync(GrindstoneTeamCloudSubscription subscription)
        {
            // The subscription is serialized as the JSON body; the call returns nothing, so any
            // values the server assigns are not read back here.
            using (HttpResponseMessage response = await Client.PostAsJsonAsync(
                $@"account/grindstoneTeamCloudSubscriptions/{new Dictionary<string, object> { { "api_key", ApiKey } }.ToQueryString()}",
                subscription
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Creates a new Grindstone Team subscription admin.
        /// </summary>
        /// <param name="admin">Cannot be empty.</param>
        public async Task PostGrindstoneTeamCloudSubscriptionAdminAsync(Guid teamId, GrindstoneTeamCloudSubscriptionAdmin admin)
        {
            // teamId selects the subscription in the path, and the admin is posted to its admins
            // collection as the JSON body.
            using (HttpResponseMessage response = await Client.PostAsJsonAsync(
                        $"account/grindstoneTeamCloudSubscriptions/{teamId}/admins/{new Dictionary<string, object>  { { "api_key", ApiKey } }.ToQueryString()}",
                        admin
                    ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Uploads and creates a new subscription for a Task Force subscription.
        /// </summary>
        /// <param name="subscription">Cannot be empty.</param>
        public async Task PostTaskForceCloudSubscriptionAsync(TaskForceCloudSubscription subscription)
        {
            // Mirrors the team subscription upload, posting to the second subscription collection.
            using (HttpResponseMessage response = await Client.PostAsJsonAsync(
                $@"account/taskForceCloudSubscriptions/{new Dictionary<string, object> { { "api_key", ApiKey } }.ToQueryString()}",
                subscription
            ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Resets an account password for the given password reset token.
        /// </summary>
        /// <param name="password">Required.</param>
        public async Task ResetPasswordAsync(Guid tokenId, string password)
        {
            // The token id in the path identifies the reset request, so no api_key is sent. The
            // new password goes in the body as a JSON string value, not as a form field.
            using (HttpResponseMessage response = await Client.PostAsJsonAsync(
                        $"account/resetPassword/{tokenId}",
                        password
                    ).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Sends a confirmation to the account.
        /// </summary>
        /// <param name="email">Required.</param>
        public async Task SendConfirmationAsync(string email)
        {
            // The email is serialized as a bare JSON string in the body, and no api_key is sent
            // because the account is identified by this address alone.
            using (HttpResponseMessage response =
                await Client.PostAsJsonAsync("account/sendConfirmation/", email).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        /// <summary>
        /// Sends a reset email to the account for resetting the password.
        /// </summary>
        /// <param name="email">Required.</param>
        public async Task SendResetEmailAsync(string email)
        {
            // Uses the same request shape as SendConfirmationAsync with a different path. The
            // server's reply body is ignored once the status check passes.
            using (HttpResponseMessage response =
                await Client.PostAsJsonAsync("account/sendResetEmail/", email).ConfigureAwait(continueOnCapturedContext: false))
            {
                await AssertSuccessAsync(response).ConfigureAwait(continueOnCapturedContext: false);
            }
        }
    }
}
