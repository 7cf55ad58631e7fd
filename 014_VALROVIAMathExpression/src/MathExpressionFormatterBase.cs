/*
 * Formats by replacing each character that is a key in the map with its value, and unformats by
 * the reverse lookup. Characters outside the map are copied unchanged.
 */
using System.Collections.Generic;
using System.Text;

namespace VALROVIA.MathExpression {
    public class MathExpressionFormatterBase : IMathExpressionFormatter {

        Dictionary<char, char> localizations;

        public MathExpressionFormatterBase(Dictionary<char, char> localizations) {
            this.localizations = localizations;
        }

        public string Format(string mathExpression) {
            var sb = new StringBuilder();
            foreach (var c in mathExpression) {
                char l;
                if (localizations.TryGetValue(c, out l)) {
                    sb.Append(l);
                } else {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        public string Unformat(string mathExpression) {
            var sb = new StringBuilder();
            foreach (var c in mathExpression) {
                // '\0' marks "no match".
                char m = '\0';
                // Scans every entry, so when several keys share a value the last one enumerated
                // wins. In French, "3,5∶2" becomes "3.5/2", including commas that were typed
                // rather than produced by Format.
                foreach (var l in localizations) {
                    if (l.Value == c) {
                        m = l.Key;
                    }
                }
                if (m != '\0') {
                    sb.Append(m);
                } else {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

    }
}
