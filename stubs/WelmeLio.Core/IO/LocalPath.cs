// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelmeLio.Core.IO
{
    public static class LocalPath
    {
        /// <summary>
        /// the path resolved against the base path (a rooted path stays as it is)
        /// </summary>
        public static string FullPath(string basePath, string path)
        {
            string combined = Path.Combine(basePath ?? string.Empty, path ?? string.Empty);
            return combined.Length == 0 ? combined : Path.GetFullPath(combined);
        }

        /// <summary>
        /// a rooted path without invalid characters
        /// </summary>
        public static bool CouldExist(string path)
        {
            return !string.IsNullOrWhiteSpace(path)
                && Path.IsPathRooted(path)
                && path.IndexOfAny(Path.GetInvalidPathChars()) < 0;
        }
    }
}

namespace WelmeLio.Core.IO.Bulk
{
    /// <summary>
    /// Lists the files of a folder; each item's Name is its full path, starting with the path given.
    /// </summary>
    public class DirectoryIterator
    {
        public enum FileType
        {
            File
        }

        public class Iteration
        {
            public string Name { get; set; }
        }

        public IEnumerable<Iteration> Execute(string path, FileType fileType, string pattern, bool recurse)
        {
            SearchOption option = recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            return Directory.EnumerateFiles(path, pattern, option).Select(name => new Iteration { Name = name });
        }
    }
}

namespace WelmeLio.Core.IO.Helper
{
    public static class CompressionHelper
    {
        private static readonly string[] CompressedExtensions = { ".gz", ".gzip", ".zip", ".bz2", ".7z" };

        /// <summary>
        /// the file name without its compression extension (data.csv.gz -> data.csv)
        /// </summary>
        public static string RemoveCompressedExtension(string fileName)
        {
            string extension = Path.GetExtension(fileName ?? string.Empty);
            return CompressedExtensions.Contains(extension.ToLowerInvariant())
                ? fileName.Substring(0, fileName.Length - extension.Length)
                : fileName;
        }
    }
}

namespace WelmeLio.Core.IO.Extentions
{
    public static class PathExtensions
    {
        private static readonly char[] InvalidPathChars = Path.GetInvalidPathChars().Concat("<>\"|?*").ToArray();
        private static readonly char[] InvalidFileNameChars = Path.GetInvalidFileNameChars().Concat("<>:\"|?*\\/").ToArray();

        public static string CleanPath(this string path, string replacement) => Replace(path, InvalidPathChars, replacement);

        public static string CleanFileName(this string fileName, string replacement) => Replace(fileName, InvalidFileNameChars, replacement);

        private static string Replace(string text, char[] invalid, string replacement)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            return string.Join(replacement, text.Split(invalid));
        }
    }
}
