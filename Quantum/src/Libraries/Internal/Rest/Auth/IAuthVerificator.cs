/*
 * Single hook that receives a RestSharp request and returns the request to send, for identity
 * verification.
 */
using RestSharp;

namespace Quantum.Libraries.Internal.Rest.Auth {
    public interface IAuthVerificator {
        IRestRequest verifyIdentity(IRestRequest _restRequest);
    }
}
