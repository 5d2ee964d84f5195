/*
 * Encodes the text in Base64 _iteration times and prefixes the hex SHA-256 of the salt. decrypt
 * strips that prefix and decodes the same number of times.
 */
namespace Quantum.Seed.Modules.Encryption
{
    using Core.Converters;
    
    public static class Base64Encryption
    {
        public static string encrypt(string _plainText, string _salt, int _iteration = 3)
        {
            string result = _plainText;
            for (int i = 0; i < _iteration; i++)
            {
                result = result.toBase64();
            }
            // Both sides must pass the same salt and iteration count, or the prefix or the
            // decoding will not match.
            return StringConverter.toSha256(_salt, SHA256Encoding.Hex) + result;
        }

        public static string decrypt(string _encryptedText, string _salt, int _iteration = 3)
        {
            string saltHash = StringConverter.toSha256(_salt, SHA256Encoding.Hex);
            string result = _encryptedText.removeFirst(saltHash);// remove the salt in the first hash
            for (int i = 0; i < _iteration; i++)
            {
                result = result.fromBase64();
            }
            return result;
        }
    }
}
