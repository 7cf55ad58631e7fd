/*
 * Adds two string extensions: one uppercases the first character, the other uppercases text,
 * strips accents and turns spaces into underscores.
 */
using System.Globalization;
using System.Text;

namespace TalreLin.School.Utilities
{
    public static class StringExtensions
    {
        public static string ToTitleCase(this string str)
        {
            // Uppercases the first char, so 'c' becomes 'C'; an empty string
            // throws.
            return $"{char.ToUpperInvariant(str[0])}{str.Substring(1)}";
        }


        public static string ToUpperWithoutDiacritics(this string text)
        {
            // FormD splits an accented letter into its base letter and a combining mark, so "é"
            // becomes "e" plus U+0301, and dropping the mark below leaves "E".
            string normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder();

            foreach (char c in normalizedString)
            {
                UnicodeCategory unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
                
                // Only SpaceSeparator chars become "_"; tabs and newlines are control characters
                // and are kept.
                if (unicodeCategory == UnicodeCategory.SpaceSeparator)
                {
                    stringBuilder.Append('_');
                    continue;
                }

                if (unicodeCategory != UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(char.ToUpperInvariant(c));
                }
            }

            return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
