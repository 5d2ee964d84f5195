/*
 * Encrypts strings with AES in CBC mode. The key is the UTF-8 bytes of the key string, and each
 * call makes a fresh random IV. The result is Base64 of the IV followed by the ciphertext. decrypt
 * reverses this by splitting off the first block-sized chunk as the IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Quantum.Seed.Modules.Encryption
{
    
    public static class AesEncryption
    {
        public static String encrypt(String _plainText, String _keyString)
        {
            byte[] encryptedData;
            var aes = Aes.Create();

            // The UTF-8 byte count must be a valid AES key size of 16, 24 or 32 bytes, or setting
            // Key throws; for example, a 32-character ASCII string gives a 256-bit key.
            aes.Key = Encoding.UTF8.GetBytes(_keyString);
            aes.GenerateIV();
            aes.Mode = CipherMode.CBC;

            var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

            using (var ms = new MemoryStream())
            {
                using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                {
                    using (var sw = new StreamWriter(cs))
                    {
                        // Disposing the writer and then the crypto stream flushes and writes the
                        // final padded block before ms is read.
                        sw.Write(_plainText);
                    }
                }

                encryptedData = ms.ToArray();
            }

            // Layout is the 16-byte IV and then the ciphertext. With the default PKCS7 padding, a
            // 5-byte plaintext gives 16 bytes of ciphertext, so 32 bytes go into Base64.
            var combinedIvCt = new byte[aes.IV.Length + encryptedData.Length];
            Array.Copy(aes.IV, 0, combinedIvCt, 0, aes.IV.Length);
            Array.Copy(encryptedData, 0, combinedIvCt, aes.IV.Length, encryptedData.Length);

            return Convert.ToBase64String(combinedIvCt);
        }

        public static String decrypt(String _combinedString, String _keyString)
        {
            var combinedIvCt = Convert.FromBase64String(_combinedString);

            var aes = Aes.Create();
            aes.Key = Encoding.UTF8.GetBytes(_keyString);

            // AES BlockSize is 128 bits, so the IV is the first 16 bytes. Input shorter than that
            // gives cipherText a negative length and throws.
            var iv = new byte[aes.BlockSize / 8];
            var cipherText = new byte[combinedIvCt.Length - iv.Length];

            Array.Copy(combinedIvCt, iv, iv.Length);
            Array.Copy(combinedIvCt, iv.Length, cipherText, 0, cipherText.Length);

            aes.IV = iv;

            aes.Mode = CipherMode.CBC;

            var decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

            using (var ms = new MemoryStream(cipherText))
            {
                using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Read))
                {
                    using (var sr = new StreamReader(cs))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
        }
    }
}
