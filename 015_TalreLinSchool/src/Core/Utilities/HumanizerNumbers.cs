using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Humanizer
{
    /// <summary>How a number is shown in a sentence: as digits or in words.</summary>
    public enum DisplayTypeEnum
    {
        Numerical,
        Words,
    }

    /// <summary>The display type names as curriculum codes write them (e.g. "sushi_text_3*4_words").</summary>
    public static class DisplayTypeUtility
    {
        /// <summary>Regex alternation of the names, lower case: "numerical|words".</summary>
        public static string Pattern => string.Join("|", Enum.GetNames(typeof(DisplayTypeEnum)).Select(n => n.ToLowerInvariant()));

        /// <summary>The names for error messages: "Numerical, Words".</summary>
        public static string List => string.Join(", ", Enum.GetNames(typeof(DisplayTypeEnum)));
    }

    /// <summary>How the quantity of each place is written in a decomposition ("3 hundreds").</summary>
    public enum ShowDigitQuantityAs
    {
        Numbers,
    }

    /// <summary>What joins the parts of a decomposition: Equation gives "3 hundreds + 4 tens".</summary>
    public enum DecompositionSeparator
    {
        Equation,
    }

    /// <summary>
    /// Number words the stock Humanizer lacks: a number as digits or words, and place value names
    /// (ones, tens, hundreds...) for a decomposition.
    /// </summary>
    public static class PlaceValueHumanizeExtensions
    {
        // Singular and plural place names per language, for powers 0 (ones) to 3 (thousands) and
        // -1 to -3 (tenths to thousandths); higher powers in English and French.
        static readonly Dictionary<string, Dictionary<int, string[]>> placeNames = new Dictionary<string, Dictionary<int, string[]>>
        {
            ["en"] = new Dictionary<int, string[]>
            {
                [0] = new[] { "one", "ones" }, [1] = new[] { "ten", "tens" }, [2] = new[] { "hundred", "hundreds" }, [3] = new[] { "thousand", "thousands" },
                [4] = new[] { "ten thousand", "ten thousands" }, [5] = new[] { "hundred thousand", "hundred thousands" }, [6] = new[] { "million", "millions" },
                [-1] = new[] { "tenth", "tenths" }, [-2] = new[] { "hundredth", "hundredths" }, [-3] = new[] { "thousandth", "thousandths" },
            },
            ["fr"] = new Dictionary<int, string[]>
            {
                [0] = new[] { "unité", "unités" }, [1] = new[] { "dizaine", "dizaines" }, [2] = new[] { "centaine", "centaines" }, [3] = new[] { "millier", "milliers" },
                [4] = new[] { "dizaine de milliers", "dizaines de milliers" }, [5] = new[] { "centaine de milliers", "centaines de milliers" }, [6] = new[] { "million", "millions" },
                [-1] = new[] { "dixième", "dixièmes" }, [-2] = new[] { "centième", "centièmes" }, [-3] = new[] { "millième", "millièmes" },
            },
            ["nb"] = new Dictionary<int, string[]>
            {
                [0] = new[] { "ener", "enere" }, [1] = new[] { "tier", "tiere" }, [2] = new[] { "hundrer", "hundrere" }, [3] = new[] { "tusener", "tusenere" },
                [-1] = new[] { "tidel", "tideler" }, [-2] = new[] { "hundredel", "hundredeler" }, [-3] = new[] { "tusendel", "tusendeler" },
            },
            ["fi"] = new Dictionary<int, string[]>
            {
                [0] = new[] { "ykkönen", "ykköset" }, [1] = new[] { "kymmenen", "kymmenet" }, [2] = new[] { "sata", "sadat" }, [3] = new[] { "tuhat", "tuhannet" },
                [-1] = new[] { "kymmenesosa", "kymmenesosat" }, [-2] = new[] { "sadasosa", "sadasosat" }, [-3] = new[] { "tuhannesosa", "tuhannesosat" },
            },
        };

        public static string Humanize(this int number, DisplayTypeEnum displayType, CultureInfo culture = null)
        {
            culture = culture ?? CultureInfo.CurrentUICulture;
            return displayType == DisplayTypeEnum.Words ? number.ToWords(culture) : number.ToString(culture);
        }

        /// <summary>
        /// The name of the place 10^power for a quantity: 1.GetPlaceValueNameFromPower(2) is
        /// "hundred", 3.GetPlaceValueNameFromPower(2) "hundreds" (in the current UI culture).
        /// </summary>
        public static string GetPlaceValueNameFromPower(this int quantity, int power, CultureInfo culture = null)
        {
            culture = culture ?? CultureInfo.CurrentUICulture;
            string language = culture.TwoLetterISOLanguageName;
            if (language == "no" || language == "nn") language = "nb";
            if (!placeNames.TryGetValue(language, out var names) || !names.ContainsKey(power))
                names = placeNames["en"];
            if (!names.TryGetValue(power, out string[] name))
                throw new ArgumentOutOfRangeException(nameof(power), power, "No place value name for this power");
            return Math.Abs(quantity) > 1 ? name[1] : name[0];
        }

        /// <summary>
        /// The number as a sum of its non-zero places, highest first: 345 gives
        /// "3 hundreds + 4 tens + 5 ones" (0 gives "0 ones").
        /// </summary>
        public static string ToWordsDecomposed(this int number, ShowDigitQuantityAs quantityAs, DecompositionSeparator separator, CultureInfo culture = null)
        {
            string digits = Math.Abs((long)number).ToString(CultureInfo.InvariantCulture);
            List<string> parts = new List<string>();
            for (int i = 0; i < digits.Length; i++)
            {
                int digit = digits[i] - '0';
                int power = digits.Length - 1 - i;
                if (digit == 0 && digits.Length > 1)
                    continue;
                parts.Add(digit.ToString(culture ?? CultureInfo.CurrentUICulture) + " " + digit.GetPlaceValueNameFromPower(power, culture));
            }
            return string.Join(" + ", parts);
        }
    }
}
