// Stand-in for the WelmeLio.Core library, which is not available: only the members this project calls.
using System.Globalization;
using System.Text;

namespace WelmeLio.Core.Text.Common
{
    public static class DiacriticsHelper
    {
        public static char ToNonDiacritic(char character)
        {
            string decomposed = character.ToString().Normalize(NormalizationForm.FormD);
            return decomposed.Length > 0 ? decomposed[0] : character;
        }

        public static string RemoveDiacritics(string text)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            StringBuilder builder = new StringBuilder(text.Length);
            foreach (char character in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(character) != UnicodeCategory.NonSpacingMark)
                    builder.Append(character);
            }
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}

namespace WelmeLio.Core.Text.Constant
{
    public static class ParserConstants
    {
        /// <summary>
        /// maximum cell size in KB to characters
        /// </summary>
        public static int ToMaxCellSizeChars(this int maxCellSize)
        {
            return maxCellSize * 1024;
        }

        /// <summary>
        /// the maximum cell size in KB, kept within 1 and 65536
        /// </summary>
        public static int CleanMaxCellSize(int maxCellSize)
        {
            return System.Math.Clamp(maxCellSize, 1, 65536);
        }
    }
}
