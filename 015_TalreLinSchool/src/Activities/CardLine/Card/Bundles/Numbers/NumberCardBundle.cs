/*
 * A number bundle that stores no value cards: it describes a range from min to max and builds a
 * new card for any value inside it on request. Continuous bundles accept any float in the range,
 * and discrete ones use whole numbers. Random draws compare cards by value, not by reference,
 * since each GetCard call returns a new object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalreLin.School.Activities.CardLine.Card.Model;
using UnityEngine;

namespace TalreLin.School.Activities.CardLine.Card.Bundles.Numbers  {
	[CreateAssetMenu(fileName = "NumbersCardBundle", menuName = "We Want To Create/CardLine/NumbersCardBundle", order = 1)]
	public class NumberCardBundle : CardBundle
	{
		[Header("Generation")]
		[SerializeField]
		private float min;
		[SerializeField]
		private float max;
		[SerializeField]
		private bool continuous;
		
		public float Min
		{
			get { return min; }
			set { min = value; }
		}

		public float Max
		{
			get { return max; }
			set { max = value; }
		}

		public bool Continuous
		{
			get { return continuous; }
			set { continuous = value; }
		}

		public override Model.Card GetCard(string name)
		{
			float value;
			// Parsing uses the invariant culture, so '2.5' works in any locale; a discrete bundle
			// truncates the parsed value, turning '3.7' into card 3.
			if (!float.TryParse(name, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
			{
				throw new ArgumentException($"The name {name} is not a valid card name for bundle {base.name}");
			}
			return continuous ? GetCard(value) : GetCard((int) value);
		}
		
		public override Model.Card GetCard(float value)
		{
			// Clamp leaves the value unchanged only when it already lies in [min, max]; with range
			// 0..10, 12 clamps to 10 and throws.
			if (value != Mathf.Clamp(value, min, max))
			{
				throw new ArgumentException($"No card could be found for value {value} in bundle {name}");
			}
			// Audio thumbnails reuse the icon of the first stored card, if there is one; every
			// other type gets no icon.
			return new Model.Card
			{
				name = $"{value}",
				value = value,
				valueText = $"{value}",
				thumbnailType = thumbnailType,
				customThumbnailPrefab = customThumbnailPrefab,
				icon = thumbnailType == CardThumbnailType.Audio ? Cards.FirstOrDefault()?.icon : null
			};
		}

		public override Model.Card GetRandomCard(List<Model.Card> exclude, float minValue = float.MinValue, float maxValue = float.MaxValue)
		{
			// This check runs on the raw arguments, before the float.MinValue and float.MaxValue
			// defaults are replaced by the bundle range.
			if (minValue >= maxValue) throw new ArgumentException($"MinValue {minValue} is greater or equal than MaxValue {maxValue}");
			Model.Card card = null;
			if (minValue == float.MinValue) minValue = min;
			if (maxValue == float.MaxValue) maxValue = max;
			if (minValue < min)
			{
				Debug.LogWarning($"Given minValue {minValue} is smaller than the one defined in the bundle {min}");
				minValue = min;
			}
			if (maxValue > max)
			{
				Debug.LogWarning($"Given maxValue {maxValue} is greater than the one defined in the bundle {max}");
				maxValue = max;
			}
			// Draws repeat until a value not found in exclude comes up, so exclude must leave at
			// least one value in range free.
			while (card == null)
			{
				var randomValue = UnityEngine.Random.Range(minValue, maxValue);
				if (!continuous)
				{
					randomValue = Mathf.Round(randomValue);
				}
				if (exclude.Find(c => c.value == randomValue) == null)
				{
					card = GetCard(randomValue);
				}
			}
			return card;
		}
		
		public override List<Model.Card> GetRandomDeck(int cardCount, List<Model.Card> deck = null, float minValue = float.MinValue, float maxValue = float.MaxValue)
		{
			if (minValue >= maxValue) throw new ArgumentException($"MinValue {minValue} is greater or equal than MaxValue {maxValue}");
			minValue = minValue == float.MinValue ? min : minValue;
			maxValue = maxValue == float.MaxValue ? max : maxValue;
			if (minValue < min)
			{
				Debug.LogWarning($"Given minValue {minValue} is smaller than the one defined in the bundle {min}");
				minValue = min;
			}
			if (maxValue > max)
			{
				Debug.LogWarning($"Given maxValue {maxValue} is greater than the one defined in the bundle {max}");
				maxValue = max;
			}
			// A discrete range of 1..5 holds five values, so asking for six cards throws;
			// continuous bundles skip this check.
			if (!continuous && (maxValue - minValue + 1 < cardCount))
			{
				throw new ArgumentException("Not enough cards with given constraints");
			}
			// Cards already in a passed deck count toward cardCount, and their values are not
			// drawn again.
			deck = deck != null ? deck : new List<Model.Card>();
			while (deck.Count < cardCount)
			{
				var randomValue = UnityEngine.Random.Range(minValue, maxValue);
				if (!continuous)
				{
					randomValue = Mathf.Round(randomValue);
				}
				if (deck.Find(c => c.value == randomValue) == null)
				{
					deck.Add(GetCard(randomValue));
				}
			}
			return deck;
		}
	}
}
