namespace Quantum.Libraries.Internal.Rest.UnityAuth {
    /// <summary>
    /// A UnityWebRequest verificator whose identity is a token held through setToken and getToken.
    /// </summary>
    public interface IUnityTokenAuth : IUnityAuthVerificator {
    }
}
