/*
 * Gives access to API part objects that share one HttpClient aimed at a base address. GetService
 * creates each part type at most once per Proxy by reflection and passes it the client that
 * GetHttpClient builds lazily. Dispose releases that client, but parts created earlier keep their
 * reference to the disposed instance.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace Photon.Web.Api.Client
{
    public class Proxy : IDisposable
    {
        private Uri BaseAddress;
        private HttpClient HttpClient;

        public Proxy(Uri baseAddress)
        {
            BaseAddress = baseAddress;
        }

        /// <summary>
        /// The finalizer passes false, so it never touches the managed HttpClient.
        /// </summary>
        ~Proxy()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool cleanUpManaged)
        {   
            if (cleanUpManaged && HttpClient != null)
            {   
                HttpClient.Dispose();
                HttpClient = null;
            }
        }

        /// <summary>
        /// Built on first use, once even when parts of several types ask at the same time; after
        /// Dispose, a later call builds a new client.
        /// </summary>
        private HttpClient GetHttpClient()
        {
            // Locks on the dictionary instance, which is never replaced, so it serves as a shared
            // guard.
            lock (LoadedProxyParts)
            {
                if (HttpClient == null)
                {
                    // Passing true makes the client dispose the handler with it; responses are
                    // decompressed from gzip or deflate.
                    HttpClient = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip }, true)
                    {
                        BaseAddress = BaseAddress,
                        Timeout = TimeSpan.FromMinutes(10),
                    };
                    HttpClient.DefaultRequestHeaders.Accept.Clear();
                    HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                }

                return HttpClient;
            }
        }

        /// <summary>
        /// Lazy with ExecutionAndPublication means only one instance per type is constructed, even
        /// when GetOrAdd runs its factory twice in a race.
        /// </summary>
        private ConcurrentDictionary<Type, Lazy<ProxyPartBase>> LoadedProxyParts = new ConcurrentDictionary<Type, Lazy<ProxyPartBase>>();
        public T GetService<T>() where T: ProxyPartBase
        {
            return (T)LoadedProxyParts.GetOrAdd(typeof(T), (key) =>
            {
                return new Lazy<ProxyPartBase>(() =>
                {
                    // The part type needs a public constructor taking an HttpClient, since
                    // ProxyPartBase's own is protected.
                    return (T)Activator.CreateInstance(typeof(T), this.GetHttpClient());
                }, LazyThreadSafetyMode.ExecutionAndPublication);
            }).Value;
        }
    }
}
