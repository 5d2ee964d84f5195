/*
 * An IAuthVerificator that also stores and exposes a string token.
 */
namespace Quantum.Libraries.Internal.Rest.Auth {
    public interface ITokenAuth : IAuthVerificator {
        void setToken(string _token);
        string getToken();
    }
}
