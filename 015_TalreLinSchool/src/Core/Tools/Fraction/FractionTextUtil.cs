/*
 * Parses and builds fraction phrases for exercises. The Read methods lower-case a description, try
 * the names half, third and quarter in that order, and split the text around the name to recover
 * the numerator, the denominator and, for "of" phrases, a count of objects. The Compute methods go
 * the other way, joining localized strings from LegacyLocalizationManager with numbers spelled out
 * by Humanizer's ToWords.
 */
using Humanizer;
using System;
using System.Globalization;
using TalreLin.AccountServices.Localization;

namespace TalreLin.School.Core.Tools.Fraction
{
 public class FractionTextUtil
    {
        #region local Utilities

        /// <summary>
        /// True when the lower-cased text contains half, third or quarter anywhere, so "Two Thirds"
        /// and "quarterof8" both match.
        /// </summary>
        public static bool IsNamedFraction(string description)
        {
            string lowerCaseDescription = description.ToLower() ;
            if (lowerCaseDescription.Contains("half"))
            {
                return true;
            }
            if (lowerCaseDescription.Contains("third"))
            {
                return true;
            }
            if (lowerCaseDescription.Contains("quarter"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks only for the substring "of", which also matches inside longer words.
        /// </summary>
        public static bool NamedFractionContainsNumberOfObjects(string description)
        {
            string lowerCaseDescription = description.ToLower() ;

            if (lowerCaseDescription.Contains("of"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Expects a compact form with no spaces around the name, such as "2thirdof9", which yields
        /// numerator 2, denominator 3 and number 9. Each name that fails logs a message, so
        /// "quarterof8" logs twice before it succeeds. Denominator is set only on success.
        /// </summary>
        public static bool ReadNamedFractionAndNumber(ref int numerator, ref int denominator, ref int number, string description)
        {
            string lowerCaseDescription = description.ToLower() ;

            if (ReadSpecifiedNamedFractionAndNumber(ref numerator, ref number, lowerCaseDescription, "halfof"))
            {
                denominator = 2;
                return true;
            }
            if (ReadSpecifiedNamedFractionAndNumber(ref numerator, ref number, lowerCaseDescription, "thirdof"))
            {
                denominator = 3;
                return true;
            }
            if (ReadSpecifiedNamedFractionAndNumber(ref numerator, ref number, lowerCaseDescription, "quarterof"))
            {
                denominator = 4;
                return true;
            }

            return false;
        }

        private static bool ReadSpecifiedNamedFractionAndNumber(ref int numerator, ref int number, string description, string denominatorName)
        {
            numerator = 1;
            string[] subStr = {denominatorName};
            string[] splitString = description.Split(subStr, System.StringSplitOptions.None);
            // Splitting on the whole name gives exactly two parts only when the name occurs once.
            // An empty left part means an implicit numerator of 1, so "halfof6" gives 1 and 6.
            // Non-numeric parts make int.Parse throw.
            if (splitString.Length == 2)
            {
                if (string.IsNullOrEmpty(splitString[0]))
                {
                    numerator = 1;
                }
                else
                {
                    numerator = int.Parse(splitString[0]);
                }
                number = int.Parse(splitString[1]);

                return true;
            }

            UnityEngine.Debug.Log("impossible to decode Named Fraction : " + description);
            return false;
        }

        /// <summary>
        /// Reads forms such as "3quarter" or "2 third"; the first gives numerator 3 and denominator
        /// 4. Numerator is reset to 1 before matching and stays 1 when no name matches.
        /// </summary>
        public static bool ReadNamedFraction(ref int numerator, ref int denominator, string description)
        {
            string lowerCaseDescription = description.ToLower() ;
            numerator = 1;

            if (ReadSpecifiedNamedFraction(ref numerator, lowerCaseDescription, "half"))
            {
                denominator = 2;
                return true;
            }
            if (ReadSpecifiedNamedFraction(ref numerator, lowerCaseDescription, "third"))
            {
                denominator = 3;
                return true;
            }
            if (ReadSpecifiedNamedFraction(ref numerator, lowerCaseDescription, "quarter"))
            {
                denominator = 4;
                return true;
            }

            return false;
        }

        private static bool ReadSpecifiedNamedFraction(ref int numerator, string description, string denominatorName)
        {
            if (!description.Contains(denominatorName))
            {
                return false;
            }

            numerator = 1;

            // After the name and the spaces are removed, only digits or nothing may remain. Any
            // other remainder, such as the s of "quarters", makes int.Parse throw.
            description = description.Replace(denominatorName, "");
            description = description.Replace(" ", "");

            if (!string.IsNullOrEmpty(description))
            {
                numerator = int.Parse(description);
            }
            return true;
        }

        /// <summary>
        /// Wraps the fraction name in the localized start and end strings. For numerator 1 the
        /// singular key Fraction plus the denominator is used. Otherwise the numerator in words
        /// comes before the Plural key, so 2 over 3 gives start, "two", the plural third string and
        /// end.
        /// </summary>
        public static string ComputeTextInstruction (int numerator, int denominator, CultureInfo culture = null)
        {
            string localSSentence = LegacyLocalizationManager.Get("Gym.Math.Fraction.SelectFractionStart");
            localSSentence += " ";
            if (numerator == 1)
            {
                localSSentence += LegacyLocalizationManager.Get("Gym.Math.Fraction.Fraction" + denominator.ToString());
            }
            else
            {
                localSSentence += numerator.ToWords(culture);
                localSSentence += " ";
                localSSentence += LegacyLocalizationManager.Get("Gym.Math.Fraction.Fraction" + denominator.ToString() + "Plural");
            }
            localSSentence += " ";
            localSSentence += LegacyLocalizationManager.Get("Gym.Math.Fraction.SelectFractionEnd");
            return localSSentence;
        }

        /// <summary>
        /// Uses the same fraction wording without the start and end strings, then the localized Of
        /// string and the object count in words. So 1, 2 and 10 give the singular half string, Of
        /// and "ten".
        /// </summary>
        public static string ComputeNamedFractionSentence (int numerator, int denominator, int NumberOfObjects, CultureInfo culture = null)
        {
            string localSSentence = "";

            if (numerator == 1)
            {
                localSSentence += LegacyLocalizationManager.Get("Gym.Math.Fraction.Fraction" + denominator.ToString());
            }
            else
            {
                localSSentence += numerator.ToWords(culture);
                localSSentence += " ";
                localSSentence += LegacyLocalizationManager.Get("Gym.Math.Fraction.Fraction" + denominator.ToString() + "Plural");
            }
            localSSentence += " ";
            localSSentence += LegacyLocalizationManager.Get("Gym.Math.Fraction.Of");
            localSSentence += " ";
            localSSentence += NumberOfObjects.ToWords(culture);
            return localSSentence;
        }



        #endregion
    }
}
