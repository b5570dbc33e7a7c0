// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System;
using System.Text;

namespace WelmeLio.Core.Text.Cleaner
{
    /// <summary>
    /// Collapses each run of white space into the replacement and trims the ends.
    /// </summary>
    public class TextCleanerSpace
    {
        private readonly string _replacement;

        public TextCleanerSpace(string replacement)
        {
            _replacement = replacement ?? string.Empty;
        }

        public string CleanText(string text)
        {
            return TextCleaning.Collapse(text, _replacement, char.IsWhiteSpace);
        }
    }

    /// <summary>
    /// Keeps the words (letters, digits, '-' and '''): every other run of characters becomes the replacement.
    /// </summary>
    public class TextCleanerWord
    {
        private readonly string _replacement;

        public TextCleanerWord(string replacement)
        {
            _replacement = replacement ?? string.Empty;
        }

        public string CleanText(string text)
        {
            return TextCleaning.Collapse(text, _replacement, character => !char.IsLetterOrDigit(character) && character != '-' && character != '\'');
        }
    }

    internal static class TextCleaning
    {
        internal static string Collapse(string text, string replacement, Func<char, bool> isGap)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            StringBuilder builder = new StringBuilder(text.Length);
            bool inGap = false;
            foreach (char character in text)
            {
                if (isGap(character))
                {
                    inGap = true;
                    continue;
                }
                if (inGap && builder.Length > 0)
                    builder.Append(replacement);
                inGap = false;
                builder.Append(character);
            }
            return builder.ToString();
        }
    }
}
