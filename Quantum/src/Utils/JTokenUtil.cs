using Newtonsoft.Json.Linq;

namespace Quantum.Utils
{
    public static class JTokenUtil
    {
        /// <summary>
        /// A missing key or a JSON null gives the fallback; any other value is converted to T.
        /// </summary>
        public static T get<T>(this JObject _jObject, string _key, T _fallback)
        {
            JToken _token = _jObject?[_key];
            if (_token == null || _token.Type == JTokenType.Null)
                return _fallback;

            return _token.ToObject<T>();
        }
    }
}
