// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System.IO;
using System.Linq;
using System.Text;

namespace DataApp.Shared.Engine.Helper
{
    public static class PathHelper
    {
        /// <summary>
        /// a blob container name: lower case letters, digits and single hyphens
        /// </summary>
        public static string CleanContainerName(string containerName)
        {
            if (containerName == null)
                return null;

            StringBuilder builder = new StringBuilder();
            foreach (char character in containerName.Trim().ToLowerInvariant())
            {
                if (char.IsLetterOrDigit(character) || (character == '-' && builder.Length > 0 && builder[builder.Length - 1] != '-'))
                    builder.Append(character);
            }
            return builder.ToString();
        }

        /// <summary>
        /// a remote path: '/' separated, without separators at either end
        /// </summary>
        public static string CleanRemoteFilePath(string filePath)
        {
            return filePath?.Trim().Replace('\\', '/').Trim('/');
        }

        /// <summary>
        /// a local path without invalid characters or a trailing separator
        /// </summary>
        public static string CleanLocalFilePath(string filePath)
        {
            if (filePath == null)
                return null;

            string cleaned = new string(filePath.Trim().Where(character => !Path.GetInvalidPathChars().Contains(character)).ToArray());
            string root = Path.GetPathRoot(cleaned) ?? string.Empty;
            return cleaned.Length > root.Length ? cleaned.TrimEnd('/', '\\') : cleaned;
        }
    }
}
