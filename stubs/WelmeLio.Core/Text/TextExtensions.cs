// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.IO.Enumeration;

namespace WelmeLio.Core.Text.Extensions
{
    public static class LineBreak
    {
        public enum Format
        {
            Unix,
            CRLF
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// match against a pattern of * and ? wildcards
        /// </summary>
        public static bool IsWildcardMatch(this string candidate, string pattern, bool ignoreCase = true)
        {
            return FileSystemName.MatchesSimpleExpression(pattern ?? string.Empty, candidate ?? string.Empty, ignoreCase);
        }
    }
}
