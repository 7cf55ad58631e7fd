/*
 * Builds number bundles from names of the form number_min_max or numberword_min_max. The first
 * kind shows text; the second shows audio with a word thumbnail prefab loaded from Resources.
 * Other prefixes return null.
 */
using System;
using System.Globalization;
using TalreLin.School.Activities.CardLine.Card.Bundles.Numbers;
using TalreLin.School.Activities.CardLine.Card.Model;
using UnityEngine;

namespace TalreLin.School.Activities.CardLine.Card.Bundles.Numbers  {
	public class NumberCardBundleLoader : ICardBundleLoader {
		public CardBundle Load(string resource)
		{
			NumberCardBundle bundle = null;
			var resourceParams = resource.Split('_');
			var type = resourceParams[0];
			if (type == "number" || type == "numberword")
			{
				// Parts after the third are ignored.
				if (resourceParams.Length < 3)
				{
					throw new ArgumentException($"Invalid {type}_min_max resource name: not enough parameters");
				}
				var minStr = resourceParams[1];
				var maxStr = resourceParams[2];
				float min;
				float max;
				bool continuous = false;
				// An 'f' in either bound makes the whole bundle continuous and is stripped before
				// parsing, so 'number_0f_1' gives floats from 0 to 1, while 'number_1_10' gives
				// whole numbers.
				if (minStr.Contains("f") || maxStr.Contains("f"))
				{
					continuous = true;
					minStr = minStr.Replace("f", "");
					maxStr = maxStr.Replace("f", "");
				}
				if (!float.TryParse(minStr, NumberStyles.Number, CultureInfo.InvariantCulture, out min)
					|| !float.TryParse(maxStr, NumberStyles.Number, CultureInfo.InvariantCulture, out max))
				{
					throw new ArgumentException($"Invalid resource name {resource}: invalid min and max parameters");
				}
				bundle = ScriptableObject.CreateInstance<NumberCardBundle>();
				bundle.name = resource;
				bundle.Min = min;
				bundle.Max = max;
				bundle.ThumbnailType = type == "number" ? CardThumbnailType.Text : CardThumbnailType.Audio;
				bundle.CustomThumbnailPrefab = type == "numberword" ? Resources.Load<View.CardThumbnailView>("numberword_thumbnail") : null;
				bundle.Continuous = continuous;
			}
			return bundle;
		}
	}
}
