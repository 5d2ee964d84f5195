/*
 * Pairs a form parameter name with an open FileStream and exposes the file's name and bytes; the
 * stream stays owned by the caller.
 */
using System.IO;

namespace Quantum.Libraries.Internal.Rest.UnityRequest
{
    public class UnityRequestFile
    {
        private string paramName;
        private FileStream content;

        public UnityRequestFile(string _paramName, FileStream _content)
        {
            paramName = _paramName;
            content = _content;
        }

        public string getParamName()
        {
            return paramName;
        }

        public string getFileName()
        {
            // Splits on '/' only, so a/b/c.png gives c.png.
            string[] _paths = content.Name.Split('/');
            return _paths[_paths.Length - 1];
        }

        public FileStream getContent()
        {
            return content;
        }

        public byte[] getByteContent()
        {
            using (MemoryStream _ms = new MemoryStream())
            {
                // Copies from the stream's current position to its end, leaving the position at
                // the end.
                content.CopyTo(_ms);

                return _ms.ToArray();
            }
        }
    }
}
