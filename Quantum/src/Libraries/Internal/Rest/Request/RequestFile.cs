/*
 * Pairs a form field name with an open file stream for multipart upload and derives the file name
 * from the stream's path.
 */
using System.IO;

namespace Quantum.Libraries.Internal.Rest.Request
{
    public class RequestFile
    {
        private string paramName;
        private FileStream content;
        public RequestFile(string _paramName, FileStream _content)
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
            // Both '/' and '\' are treated as separators.
            string[] filePathSplit = content.Name.Split('/', '\\');
            // For example, a stream opened on C:\data\img.png gives img.png.
            return filePathSplit[filePathSplit.Length - 1];
        }

        public FileStream getContent()
        {
            return content;
        }

        public byte[] getByteContent()
        {
            using (var _memoryStream = new MemoryStream())
            {
                // Copies from the stream's current position, so a second call returns no bytes
                // unless the stream is rewound first; the stream is not closed here.
                content.CopyTo(_memoryStream);
                return _memoryStream.ToArray();
            }
        }
    }
}
