using System.IO;
using System.Linq;

namespace Quantum.Utils
{
    /// <summary>
    /// Plain file access for save data on the local disk.
    /// </summary>
    public static class LocalFileUtil
    {
        /// <summary>
        /// Characters that no folder name may hold on any of the target platforms.
        /// </summary>
        private static readonly char[] InvalidFolderChars =
            Path.GetInvalidFileNameChars().Union(new[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' }).ToArray();

        /// <summary>
        /// Every character a folder name cannot hold becomes "_", and surrounding spaces are
        /// trimmed, so a slot name like "Slot 1: Forest" gives "Slot 1_ Forest".
        /// </summary>
        public static string normalizeFolderName(string _folderName)
        {
            string _normalized = new string(_folderName.Select(_c => InvalidFolderChars.Contains(_c) ? '_' : _c).ToArray());
            return _normalized.Trim();
        }

        public static bool isExist(string _path)
        {
            return File.Exists(_path);
        }

        public static string readText(string _path)
        {
            return File.ReadAllText(_path);
        }

        /// <summary>
        /// Creates every missing folder on the way, then replaces the whole file.
        /// </summary>
        public static void saveText(string _path, string _text)
        {
            string _directory = Path.GetDirectoryName(_path);
            if (!string.IsNullOrEmpty(_directory))
                Directory.CreateDirectory(_directory);

            File.WriteAllText(_path, _text);
        }
    }
}
