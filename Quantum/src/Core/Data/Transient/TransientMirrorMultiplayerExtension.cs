/*
 * Mirror NetworkWriter and NetworkReader extensions that send a transient as length-prefixed,
 * GZip-compressed UTF-8 JSON. Writing turns the transient into its multiplayer JSON string and
 * compresses it. Reading decompresses, rebuilds the object with fromMultiplayerJsonString, then
 * calls changeInstanceReference on it. A null transient is written as a null byte array and reads
 * back as null.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Mirror;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Quantum.Core.Data.Transient
{
    public static class TransientMirrorMultiplayerExtension
    {
        public static void writeTransient(this NetworkWriter _writer, ITransient _transient)
        {
            if (_transient == null)
            {
                _writer.WriteBytesAndSize(null);
                return;
            }

            byte[] transientData = compressString(_transient.toMultiplayerJsonString());
            _writer.WriteBytesAndSize(transientData);
        }

        /// <summary>
        /// Read transient from byte[]. Deserialization must be initialized with Transient.make(_trackInstance: false).
        /// To solve, we need to serialize/deserialize with reference ignore, then change instance for all declarations.
        /// </summary>
        public static ITransient readTransient(this NetworkReader _reader)
        {
            try
            {
                byte[] transientData = _reader.ReadBytesAndSize();

                // A null payload and a zero-length one both read back as null.
                if (transientData == null || transientData.Length == 0)
                {
                    return null;
                }

                ITransient transient = Transient<TransientFactory>.fromMultiplayerJsonString(decompressString(transientData));

                return transient.changeInstanceReference();
            }
            catch (Exception _exception)
            {
                Debug.LogException(_exception);
                Debug.LogWarning("Transient could not be read. Ensure SyncVar transient is initialized with a default value in Awake() using Transient.make(_trackInstance: false).");
                return null;
            }
        }

        private static byte[] compressString(string _data)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(_data);

            using (MemoryStream ms = new MemoryStream())
            {
                // The GZipStream must be disposed before ToArray so it flushes its last compressed
                // block and footer into the memory stream; reading the stream earlier gives
                // truncated data.
                using (GZipStream zip = new GZipStream(ms, CompressionMode.Compress))
                { 
                    zip.Write(buffer, 0, buffer.Length);
                }

                return ms.ToArray();
            }
        }
        
        private static string decompressString(byte[] _data)
        {
            using (MemoryStream msi = new MemoryStream(_data))
            {
                using (GZipStream zip = new GZipStream(msi, CompressionMode.Decompress)) 
                {
                    // StreamReader decodes as UTF-8 by default, matching the encoding used in
                    // compressString.
                    using (StreamReader sr = new StreamReader(zip))
                    {
                        return sr.ReadToEnd();
                    }
                }
            }
        }
    }
}
