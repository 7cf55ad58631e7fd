/*
 * Picks a character-substitution formatter for a culture and applies it to an expression. A fixed
 * table maps English, French, Finnish and Norwegian culture names to replacements for '/', '*'
 * and, except in English, '.'. It also maps the invariant culture to an empty map, which leaves
 * expressions unchanged. Lookup walks up the parent cultures and falls back to the invariant
 * entry.
 */
using System.Collections.Generic;
using System.Globalization;

namespace VALROVIA.MathExpression {
    public static class MathExpressionFormatter {

        static Dictionary<string, IMathExpressionFormatter> cultureFormatterMap = new Dictionary<string, IMathExpressionFormatter>{
            {CultureInfo.InvariantCulture.Name, new MathExpressionFormatterBase(new Dictionary<char, char>{})},
            {CultureInfo.GetCultureInfo("en").Name, new MathExpressionFormatterBase(new Dictionary<char, char>{
                {'/', '÷'},
                {'*', '×'}
            })},
            {CultureInfo.GetCultureInfo("fr").Name, new MathExpressionFormatterBase(new Dictionary<char, char>{
                {'/', '∶'},
                {'*', '×'},
                {'.', ','},
            })},
            {CultureInfo.GetCultureInfo("fi").Name, new MathExpressionFormatterBase(new Dictionary<char, char>{
                {'/', '∶'},
                {'*', '⋅'},
                {'.', ','},
            })},
            {CultureInfo.GetCultureInfo("no").Name, new MathExpressionFormatterBase(new Dictionary<char, char>{
                {'/', '∶'},
                {'*', '⋅'},
                {'.', ','},
            })},
        };

        /// <summary>
        /// Uses the current UI culture, so results can differ if that setting changes between a
        /// Format call and the matching Unformat call.
        /// </summary>
        public static string Format(string mathExpression) {
            return FindFormatter(CultureInfo.CurrentUICulture).Format(mathExpression);
        }

        public static string Unformat(string mathExpression) {
            return FindFormatter(CultureInfo.CurrentUICulture).Unformat(mathExpression);
        }

        public static string Format(string mathExpression, CultureInfo culture) {
            return FindFormatter(culture).Format(mathExpression);
        }

        /// <summary>
        /// For example, "fr-CA" misses and its parent "fr" matches. "de-DE" and "de" both miss, so
        /// the invariant formatter is returned.
        /// </summary>
        static IMathExpressionFormatter FindFormatter(CultureInfo culture) {
            // Search for this culture and the parent cultures.
            for (CultureInfo i = culture; !string.IsNullOrEmpty(i?.Name); i = i.Parent) {
                IMathExpressionFormatter cultureFormatter = null;
                if (cultureFormatterMap.TryGetValue(i.Name, out cultureFormatter)) {
                    return cultureFormatter;
                }
            }
            // Return Invariant culture if nothing found.
            return cultureFormatterMap[CultureInfo.InvariantCulture.Name];
        }

    }
}
