// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Globalization;

namespace WelmeLio.Core.TextTable.Shared
{
    /// <summary>
    /// Field delimiters of a delimited file; '\0' stands for none. The string forms read and write
    /// "" (none), "CR", "NL", "Tab", "Space" or the character itself.
    /// </summary>
    public class DelimeterSet
    {
        public char FieldOpen { get; set; }

        public char FieldClose { get; set; }

        public char FieldSeparate { get; set; }

        public char EscapeCharacter { get; set; }

        public string FieldOpenString
        {
            get => EncodeChar(FieldOpen);
            set => FieldOpen = DecodeChar(value);
        }

        public string FieldCloseString
        {
            get => EncodeChar(FieldClose);
            set => FieldClose = DecodeChar(value);
        }

        public string FieldSeparateString
        {
            get => EncodeChar(FieldSeparate);
            set => FieldSeparate = DecodeChar(value);
        }

        public string EscapeCharacterString
        {
            get => EncodeChar(EscapeCharacter);
            set => EscapeCharacter = DecodeChar(value);
        }

        public static DelimeterSet CreateCSV()
        {
            return new DelimeterSet { FieldOpen = '"', FieldClose = '"', FieldSeparate = ',', EscapeCharacter = '"' };
        }

        private static char DecodeChar(string value)
        {
            if (string.IsNullOrEmpty(value))
                return '\0';

            switch (value.Trim().ToLowerInvariant())
            {
                case "": return value[0];
                case "none": return '\0';
                case "cr": return '\r';
                case "nl": return '\n';
                case "tab": return '\t';
                case "space": return ' ';
                default: return value.Trim()[0];
            }
        }

        private static string EncodeChar(char value)
        {
            switch (value)
            {
                case '\0': return string.Empty;
                case '\r': return "CR";
                case '\n': return "NL";
                case '\t': return "Tab";
                case ' ': return "Space";
                default: return value.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Record and field tokens of a token-delimited text.
    /// </summary>
    public class TokenSet
    {
        public string RecordSeparate { get; set; }

        public string RecordOpen { get; set; }

        public string RecordClose { get; set; }

        public string FieldSeparate { get; set; }

        public string FieldOpen { get; set; }

        public string FieldClose { get; set; }

        public bool RecordSeparateNewLine { get; set; }

        public bool FieldSeparateNewLine { get; set; }
    }
}
