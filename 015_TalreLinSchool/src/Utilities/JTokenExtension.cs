/*
 * Treats a JToken as empty when it is null, a JSON null, an empty string, or an array or object
 * with no children; any other token type, such as a number or boolean, never counts as empty.
 */
using Newtonsoft.Json.Linq;

namespace TalreLin.School.Utilities
{
    public static class JTokenExtension
    {
        public static bool IsNullOrEmpty(this JToken jToken)
        {
            return (jToken == null) ||
                   (jToken.Type == JTokenType.Array && !jToken.HasValues) ||
                   (jToken.Type == JTokenType.Object && !jToken.HasValues) ||
                   (jToken.Type == JTokenType.String && jToken.ToString() == string.Empty) ||
                   (jToken.Type == JTokenType.Null);
        }
    }
}
