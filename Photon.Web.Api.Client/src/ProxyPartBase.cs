/*
 * Base for API parts; stores the HttpClient that Proxy hands each subclass.
 */
using System.Net.Http;

namespace Photon.Web.Api.Client
{
    public abstract class ProxyPartBase
    {
        protected ProxyPartBase(HttpClient client)
        {
            this.Client = client;
        }

        protected HttpClient Client;
    }
}
