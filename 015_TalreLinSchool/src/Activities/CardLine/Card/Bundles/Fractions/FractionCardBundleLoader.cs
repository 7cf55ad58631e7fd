/*
 * Builds fraction card bundles on the fly from a resource name split on underscores, in the form
 * fraction_format_denominator or fraction_format_mixed_numerator_min_max. Load checks the name and
 * creates an empty CardBundle named after it. It picks a thumbnail prefab from Resources by format
 * and hands the parsed integers to one of two Populate overloads, which add one card per fraction.
 * The plain form varies the numerator over a fixed denominator, while the mixed form keeps the
 * numerator and varies the denominator.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.Fraction;
using VALROVIA.MathExpression;
using TalreLin.School.Activities.CardLine.Card.Model;
using TalreLin.School.Activities.CardLine.Card.View;

namespace TalreLin.School.Activities.CardLine.Card.Bundles.Fractions
{
    public class FractionCardBundleLoader : ICardBundleLoader
    {
        public CardBundle Load(string resource)
        {
            CardBundle result = null;
            // Any name containing "fraction" anywhere is taken up here; other names return null.
            if (resource.Contains("fraction"))
            {
                string[] parts = resource.Split(new char[] { '_' });
                
                // Three segments are needed to read the format and type; a malformed name throws
                // rather than returning null.
                if (parts.Length < 3)
                    throw new System.ArgumentException("Invalid dynamic fraction_prefix_sufix[s] card bundle prefix: " + resource);

                string format = parts[1];
                // The type is either "mixed" or the denominator itself, which is why the plain
                // branches parse parts[2] again.
                string type = parts[2];
                // Every card uses a custom thumbnail, set here on the bundle and again on each
                // card in Populate.
                result = ScriptableObject.CreateInstance<CardBundle>();
                result.name = resource;
                result.ThumbnailType = CardThumbnailType.Custom;
                int tempStart = 0;
                int tempDenominator = 0;
                int tempNumerator = 0;
                int tempEnd = 0;
                // Card names start with this prefix, e.g. fraction_circle_3/4.
                string prefix = "fraction_" + format;
                if (format == "number")
                {
                    if (type == "mixed")
                    {
                        // Mixed names need six segments, e.g. fraction_word_mixed_1_2_5 gives
                        // numerator 1 and denominators 2 to 5.
                        if (parts.Length < 6)
                            throw new System.ArgumentException("Invalid number_fraction_mixed_numerator_min_max");
                        if (!(int.TryParse(parts[3], out tempNumerator) && int.TryParse(parts[4], out tempStart) && int.TryParse(parts[5], out tempEnd)))
                            throw new System.ArgumentException("Invalid number_fraction_mixed_numerator_min_max for resource " + resource);

                        Populate(result, prefix, tempNumerator, tempStart, tempEnd, CardThumbnailType.Custom,
                            Resources.Load<CardThumbnailView>("fraction_number_thumbnail"));
                    }
                    else
                    {
                        if (!int.TryParse(parts[2], out tempDenominator))
                            throw new System.ArgumentException("Invalid suffix in number_fraction_suffix resource name " + resource);

                        Populate(result, prefix, tempDenominator, CardThumbnailType.Custom,
                            Resources.Load<CardThumbnailView>("fraction_number_thumbnail"));
                    }
                }
                else if (format == "word")
                {
                    var prefab = Resources.Load<CardThumbnailView>("fraction_word_thumbnail");
                    if (type == "mixed")
                    {
                        if (parts.Length < 6)
                            throw new System.ArgumentException("Invalid word_fraction_mixed_numerator_min_max");
                        if (!(int.TryParse(parts[3], out tempNumerator) && int.TryParse(parts[4], out tempStart) && int.TryParse(parts[5], out tempEnd)))
                            throw new System.ArgumentException("Invalid word_fraction_mixed_numerator_min_max for resource " + resource);

                        Populate(result, prefix, tempNumerator, tempStart, tempEnd, CardThumbnailType.Custom, prefab);
                    }
                    else
                    {
                        if (!int.TryParse(parts[2], out tempDenominator))
                            throw new System.ArgumentException("Invalid suffix in word_fraction_suffix resource name " + resource);

                        Populate(result, prefix, tempDenominator, CardThumbnailType.Custom, prefab);
                    }
                }
                else if (format == "circle" || format == "square")
                {
                    // Circle and square share one path; only the thumbnail resource name differs.
                    var prefab = Resources.Load<CardThumbnailView>("fraction_"+format+"_thumbnail");
                    if (type == "mixed")
                    {
                        if (parts.Length < 6)
                            throw new System.ArgumentException("Invalid square/circle_fraction_mixed_numerator_min_max");
                        if (!(int.TryParse(parts[3], out tempNumerator) && int.TryParse(parts[4], out tempStart) && int.TryParse(parts[5], out tempEnd)))
                            throw new System.ArgumentException("Invalid fraction_square/circle_mixed_numerator_min_max: " + resource);

                        Populate(result, prefix, tempNumerator, tempStart, tempEnd, CardThumbnailType.Custom, prefab);

                    }
                    else
                    {
                        if (!int.TryParse(parts[2], out tempDenominator))
                            throw new System.ArgumentException("Invalid suffix in fraction_square/circle_denominator resource name " + resource);

                        Populate(result, prefix, tempDenominator, CardThumbnailType.Custom, prefab);
                    }
                }
            }
            // A format other than number, word, circle or square still returns the named bundle,
            // only with no cards.
            return result;
        }

        /// <summary>
        /// Adds denominator + 1 cards, with numerators 0 through denominator inclusive, so the
        /// bundle spans 0 to 1; for 4 this gives 0/4, 1/4, 2/4, 3/4 and 4/4, with values 0, 0.25,
        /// 0.5, 0.75 and 1.
        /// </summary>
        private void Populate(CardBundle bundle, string cardNamePrefix, int denominator, CardThumbnailType thumbnailType, CardThumbnailView customThumbnailPrefab = null)
        {
            for (int i = 0; i <= denominator; i++)
            {
                bundle.AddCard(new Card.Model.Card
                {
                    name = cardNamePrefix + "_" + i + "/" + denominator,
                    value = (float)i / denominator,
                    valueText = i + "/" + denominator,
                    thumbnailType = thumbnailType,
                    customThumbnailPrefab = customThumbnailPrefab
                });
            }
        }

        /// <summary>
        /// Adds one card per denominator from minDenominator to maxDenominator inclusive, with the
        /// numerator fixed; numerator 1 with 2..4 gives 1/2, 1/3 and 1/4, with values 0.5, about
        /// 0.333 and 0.25. If min exceeds max, no cards are added.
        /// </summary>
        private void Populate(CardBundle bundle, string cardNamePrefix, int numerator, int minDenominator, int maxDenominator, CardThumbnailType thumbnailType, CardThumbnailView customThumbnailPrefab = null)
        {
            for (int i = minDenominator; i <= maxDenominator; i++)
            {
                bundle.AddCard(new Card.Model.Card
                {
                    name = cardNamePrefix + "_" + numerator + "/" + i,
                    value = (float)numerator / i,
                    valueText = numerator + "/" + i,
                    thumbnailType = thumbnailType,
                    customThumbnailPrefab = customThumbnailPrefab
                });
            }
        }
    }
}
