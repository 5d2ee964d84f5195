/*
 * Async RestSharp request contract for GET, POST, PUT and DELETE, each generic over the response
 * type T, with a _needAuth flag that defaults to false and an IAuthVerificator supplied by setter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Quantum.Libraries.Internal.Rest.Auth;
using RestSharp;

namespace Quantum.Libraries.Internal.Rest.Request {
    public interface IAPIRequest {
        Task<IRestResponse<T>> sendGetAsync<T>(string _endpoint, bool _needAuth = false);
        Task<IRestResponse<T>> sendPostAsync<T>(string _endpoint, JObject _requestBody, bool _needAuth = false);
        /// <summary>
        /// Both body parameters default to null, so a call with only the endpoint binds here; a
        /// bare null as the second argument is ambiguous with the JObject overload and needs a
        /// typed null or a named argument.
        /// </summary>
        Task<IRestResponse<T>> sendPostAsync<T>(string _endpoint, Dictionary<string, object> _requestBody = null, List<RequestFile> _requestFile = null, bool _needAuth = false);
        Task<IRestResponse<T>> sendPutAsync<T>(string _endpoint, JObject _requestBody, bool _needAuth = false);
        Task<IRestResponse<T>> sendDeleteAsync<T>(string _endpoint, bool _needAuth = false);
        void setAuthVerificator(IAuthVerificator _authVerificator);
    }
}
