// Stand-in for the DataApp.Shared library, which is not available: only the members this project calls.
using System.Globalization;
using System.Text.RegularExpressions;

namespace DataApp.Shared.Engine.Helper
{
    /// <summary>
    /// Reads a column reference that is not a column's exact name: by position ("#3", "Column 3", "Col3", "Field 3"),
    /// or a name wrapped in brackets, braces or quotes, or padded with spaces ("[Name]", " Name ").
    /// </summary>
    public class ColumnNameParser
    {
        public enum Disposition
        {
            None,
            Positional,
            Combinational
        }

        private static readonly Regex Positional = new Regex(@"^\s*(?:#|(?:column|col|field)\s*)(\d+)\s*$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Regex Wrapped = new Regex(@"^\s*(?:\[(.+)\]|\{(.+)\}|""(.+)"")\s*$|^\s+(.+?)\s*$|^(.+?)\s+$", RegexOptions.CultureInvariant);

        public Disposition ColumnDisposition { get; private set; }

        /// <summary>
        /// the column's position, from 1
        /// </summary>
        public int ColumnNumber { get; private set; }

        public string ColumnName { get; private set; }

        /// <summary>
        /// true when the text is a column reference
        /// </summary>
        public bool ProcessName(string name)
        {
            ColumnDisposition = Disposition.None;
            ColumnNumber = 0;
            ColumnName = null;

            Match match = Positional.Match(name ?? string.Empty);
            if (match.Success && int.TryParse(match.Groups[1].Value, NumberStyles.None, CultureInfo.InvariantCulture, out int number) && number > 0)
            {
                ColumnDisposition = Disposition.Positional;
                ColumnNumber = number;
                return true;
            }

            match = Wrapped.Match(name ?? string.Empty);
            for (int group = 1; match.Success && group < match.Groups.Count; group++)
            {
                if (match.Groups[group].Success && match.Groups[group].Value.Trim().Length > 0)
                {
                    ColumnDisposition = Disposition.Combinational;
                    ColumnName = match.Groups[group].Value.Trim();
                    return true;
                }
            }
            return false;
        }
    }
}
