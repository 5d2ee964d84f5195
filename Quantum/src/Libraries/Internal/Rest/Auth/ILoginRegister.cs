/*
 * Async login-or-register call that sends JSON data to an endpoint and returns a RestSharp
 * response typed to JObject.
 */
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Quantum.Libraries.Internal.Rest.Auth {
    public interface ILoginRegister {
        Task<IRestResponse<JObject>> loginOrRegisterAsync(string _endpoint, JObject _requestData);
    }
}
