/*
 * Extension methods that turn a JObject into compact UTF-8 JSON bytes, and parse UTF-8 bytes or a
 * string back into a JObject; null input returns null rather than throwing.
 */
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Quantum.Core.Converters
{
    public static class JObjectConverter
    {
        public static byte[] toByteArray(this JObject _jObject)
        {
            if (_jObject == null)
            {
                return null;
            }

            // Formatting.None drops indentation and line breaks, so the bytes hold no whitespace
            // padding.
            return Encoding.UTF8.GetBytes(_jObject.ToString(Formatting.None));
        }

        public static JObject toJObject(this byte[] _bytes)
        {
            if (_bytes == null)
            {
                return null;
            }

            return JObject.Parse(Encoding.UTF8.GetString(_bytes));
        }

        public static JObject toJObject(this string _string)
        {
            if (_string == null)
            {
                return null;
            }

            return JObject.Parse(_string);
        }
    }
}
