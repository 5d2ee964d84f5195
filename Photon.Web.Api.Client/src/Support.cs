/*
 * Posts support cases to the web API as JSON, one route under support/ per case kind, each
 * resolved against the client's base address. A non-success status throws HttpRequestException,
 * and the response body is never read.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Photon.Web.Api.Client
{
    public class Support : ProxyPartBase
    {
        public Support(HttpClient client) : base(client)
        { }

        public async Task BugAsync(CustomerCaseDetails details)
        {
            // ConfigureAwait(false) skips resuming on the caller's context; the using disposes the
            // response even when the status check throws.
            using (var response = await this.Client.PostAsJsonAsync("support/bug/", details).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        public async Task CrashAsync(CrashCaseDetails details)
        {
            // Only crash cases take CrashCaseDetails, so only they send a stack trace.
            using (var response = await this.Client.PostAsJsonAsync("support/crash/", details).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        public async Task FeatureAsync(CustomerCaseDetails details)
        {
            using (var response = await this.Client.PostAsJsonAsync("support/feature/", details).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
            }
        }

        public async Task InquiryAsync(CustomerCaseDetails details)
        {
            using (var response = await this.Client.PostAsJsonAsync("support/inquiry/", details).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
            }
        }
    }
}
