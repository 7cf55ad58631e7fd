using System.Collections.Generic;
using Humanizer;

namespace TalreLin.School.Activities.Rounding_Quiz.Scripts
{
    /// <summary>
    /// Grammatical case of a place-value name; Illative is the Finnish "into" case ("pyöristä kymmeneen").
    /// </summary>
    public enum GrammaticalCase
    {
        Nominative,
        Illative,
    }

    public static class PlaceValueNameCaseExtensions
    {
        // Finnish illative place names (singular, plural) by power of ten.
        private static readonly Dictionary<int, string[]> finnishIllative = new Dictionary<int, string[]>
        {
            [0] = new[] { "ykköseen", "ykkösiin" }, [1] = new[] { "kymmeneen", "kymmeniin" }, [2] = new[] { "sataan", "satoihin" }, [3] = new[] { "tuhanteen", "tuhansiin" },
            [-1] = new[] { "kymmenesosaan", "kymmenesosiin" }, [-2] = new[] { "sadasosaan", "sadasosiin" }, [-3] = new[] { "tuhannesosaan", "tuhannesosiin" },
        };

        /// <summary>
        /// The place name of 10^power in the given case. The illative is a Finnish case, so Illative gives the Finnish
        /// name; Nominative (or a power without an illative name) gives the name in the current UI culture.
        /// </summary>
        public static string GetPlaceValueNameFromPower(this int quantity, int power, GrammaticalCase grammaticalCase)
        {
            if (grammaticalCase == GrammaticalCase.Illative && finnishIllative.TryGetValue(power, out string[] name))
            {
                return System.Math.Abs(quantity) > 1 ? name[1] : name[0];
            }
            return quantity.GetPlaceValueNameFromPower(power);
        }
    }
}
