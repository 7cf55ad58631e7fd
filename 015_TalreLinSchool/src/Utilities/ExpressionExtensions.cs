/*
 * Extension entry points that turn an Expression into text; each call creates a fresh
 * ExpressionHumanizer, so no output buffer or operator stack is shared between calls.
 */
using Humanizer;
using System.Globalization;
using valrovia.Expressions;

namespace TalreLin.School.Utilities
{
    public static class ExpressionExtensions
    {
        public static string Humanize(this Expression expression)
        {
            return new ExpressionHumanizer().Humanize(expression);
        }

        public static string Humanize(this Expression expression, DisplayTypeEnum displayType = DisplayTypeEnum.Numerical, CultureInfo culture = null, ExpressionDisplayTypeOptions options = ExpressionDisplayTypeOptions.None)
        {
            return new ExpressionHumanizer().Humanize(expression, displayType, culture, options);
        }
    }
}
