/*
 * Builds multiplication bundles in memory from names such as 'multiplication_3' (one table) or
 * 'multiplication_2_5' (tables 2 through 5). Any other name returns null, so CardManager moves on
 * to its next loader.
 */
using System;
using TalreLin.School.Activities.CardLine.Card.Bundles.Numbers;
using TalreLin.School.Activities.CardLine.Card.Model;
using UnityEngine;

namespace TalreLin.School.Activities.CardLine.Card.Bundles.Multiplication  {
	public class MultiplicationCardBundleLoader : ICardBundleLoader {
		private const string Multiplication = "multiplication";

		public CardBundle Load(string resource)
		{
			CardBundle bundle = null;
			var resourceParams = resource.Split('_');
			if (resourceParams.Length > 1 && resourceParams[0] == Multiplication)
			{
				bundle = ScriptableObject.CreateInstance<CardBundle>();
				bundle.name = resource;
				bundle.ThumbnailType = CardThumbnailType.Text;
				// More than three underscore-separated parts, or a part that is not an integer,
				// throws instead of returning null.
				if (resourceParams.Length > 3)
				{
					throw new ArgumentException($"The card bundle resource name {resource} is not well formatted");
				}
				var success = false;
				var tableMin = -1;
				var tableMax = -1;
				if (resourceParams.Length == 2)
				{
					success = int.TryParse(resourceParams[1], out tableMin);
					tableMax = tableMin;
				}
				else if (resourceParams.Length == 3)
				{
					success = int.TryParse(resourceParams[1], out tableMin);
					success = success && int.TryParse(resourceParams[2], out tableMax);
				}

				if (!success)
				{
					throw new ArgumentException($"The card bundle resource name {resource} is not well formatted");
				}
				
				Populate(bundle, tableMin, tableMax);
			}
			return bundle;
		}

		/// <summary>
		/// Adds eleven cards per table, for multipliers 0 to 10, so tables 2 to 5 give 44 cards; a
		/// reversed range throws.
		/// </summary>
		private void Populate(CardBundle bundle, int tableMin, int tableMax)
		{
			if (tableMin > tableMax)
			{
				throw new ArgumentException("The tableMin cannot be greater than tableMax");
			}
			for (var table = tableMin; table <= tableMax; table++)
			{
				for (var i = 0; i <= 10; i++)
				{
					// A coin flip picks the face: for table 3 and i = 4 the card shows either
					// '4*3' or '12', and its value is 12 either way. The name records both sides,
					// which keeps names unique, since AddCard rejects duplicates.
					if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
					{
						bundle.AddCard(new Model.Card
						{
							name = $"multiplication_{i}*{table}={table * i}",
							value = table * i,
							valueText = $"{i}*{table}",
							thumbnailType = CardThumbnailType.Text,
						});
					}
					else
					{
						bundle.AddCard(new Model.Card
						{
							name = $"multiplication_{table * i}={i}*{table}",
							value = i * table,
							valueText = $"{table * i}",
							thumbnailType = CardThumbnailType.Text,
						});
					}
				}
			}
		}
	}
}
