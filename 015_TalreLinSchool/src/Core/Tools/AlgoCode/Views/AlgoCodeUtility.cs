/*
 * Prepares code text for parsing by removing every carriage return, line feed and tab, then
 * trimming surrounding whitespace.
 */
namespace TalreLin.School.Core.Tools.AlgoCode.Views
{
    public static class AlgoCodeUtility
    {
        public static string Escape(string codeExpression)
        {
            return codeExpression
                .Replace("\r", "")
                .Replace("\n", "")
                .Replace("\t", "")
                .Trim();
        }
    }
}
