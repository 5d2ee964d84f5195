/*
 * String helpers for snake-case conversion, SHA-256 hashing as lowercase hex or Base64, Base64
 * round trips over UTF-8 text, and removal of the first or last ordinal occurrence of a substring.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Quantum.Core.Converters
{
    public static class StringConverter
    {
        public static string toSnakeCase(this string _string)
        {
            // Puts an underscore before each uppercase ASCII letter except one at position 0, then
            // lowercases the result; "PlayerHealth" gives "player_health" and "HTTPCode" gives
            // "h_t_t_p_code".
            return Regex.Replace(_string, "(?<!^)([A-Z])", "_$1").ToLower();
        }

        public static string toSha256(this string _string, SHA256Encoding _encoding = SHA256Encoding.Hex)
        {
            using (var sha256 = SHA256.Create())
            {
                var byteData = sha256.ComputeHash(Encoding.UTF8.GetBytes(_string));

                // Only SHA256Encoding.Hex selects hex; any other value falls through to Base64.
                if (_encoding == SHA256Encoding.Hex)
                {
                    return toHex(byteData);
                }

                return toBase64(byteData);
            }
        }

        public static string toBase64(this string _string)
        {
            return toBase64(Encoding.UTF8.GetBytes(_string));
        }

        public static string toBase64(this byte[] _bytes)
        {
            return System.Convert.ToBase64String(_bytes);
        }

        public static string fromBase64(this string _string)
        {
            return fromBase64(System.Convert.FromBase64String(_string));
        }

        public static string fromBase64(this byte[] _bytes)
        {
            return Encoding.UTF8.GetString(_bytes);
        }

        public static string toHex(this byte[] _bytes)
        {
            StringBuilder stringBuilder = new StringBuilder();
            
            foreach (var b in _bytes)
            {
                // "x2" writes each byte as two lowercase hex digits, so a 32-byte hash gives a
                // 64-character string.
                stringBuilder.Append(b.ToString("x2"));
            }

            return stringBuilder.ToString();
        }

        public static string removeLast(this string _haystack, string _needle)
        {
            // Ordinal comparison matches exact characters with no culture rules; for "a.b.c" with
            // needle "." the result is "a.bc".
            var index = _haystack.LastIndexOf(_needle, System.StringComparison.Ordinal);

            if (index != -1)
            {
                return _haystack.Remove(index, _needle.Length);
            }

            return _haystack;
        }

        public static string removeFirst(this string _haystack, string _needle)
        {
            var index = _haystack.IndexOf(_needle, System.StringComparison.Ordinal);

            if (index != -1)
            {
                _haystack = _haystack.Remove(index, _needle.Length);
            }

            return _haystack;
        }
    }
}
