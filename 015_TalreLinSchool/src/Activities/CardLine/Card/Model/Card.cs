/*
 * Holds the serializable data for one card: its name, numeric value, display strings, unit, icon,
 * thumbnail choice and verification mode. Equality and hashing cover every field by value, so two
 * separately created cards with the same content are equal and land in the same hash bucket.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using TalreLin.School.Activities.CardLine.Card.View;
using UnityEngine;

namespace TalreLin.School.Activities.CardLine.Card.Model
{
	[Serializable]
	public class Card: IEquatable<Card>
	{
		public string name;
		public float value;
		public string valueExpression;
		public string valueText;
		public string unit;
		public Sprite icon;
		public CardThumbnailType thumbnailType;
		public CardThumbnailView customThumbnailPrefab;
		public CardVerificationMode verificationMode;

		public bool Equals(Card other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			// The float value uses float.Equals, so two NaN values count as equal; icon and prefab
			// go through the static object Equals, which accepts a null on either side.
			return string.Equals(name, other.name) && value.Equals(other.value) && string.Equals(valueExpression, other.valueExpression) && string.Equals(valueText, other.valueText) && string.Equals(unit, other.unit) && Equals(icon, other.icon) && thumbnailType == other.thumbnailType && Equals(customThumbnailPrefab, other.customThumbnailPrefab) && verificationMode == other.verificationMode;
		}
		
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The exact type check means an instance of a derived type never equals a plain Card,
			// even with identical fields.
			if (obj.GetType() != GetType()) return false;
			return Equals((Card) obj);
		}

		/// <summary>
		/// Every field stays writable, so a card must not change while it is a key in a dictionary
		/// or hash set, or it will no longer be found there.
		/// </summary>
		[SuppressMessage("ReSharper", "NonReadonlyMemberInGetHashCode")]
		public override int GetHashCode()
		{
			// Fields are mixed by multiplying by 397 and XOR-ing; unchecked lets the
			// multiplication wrap on overflow instead of throwing, and null strings or objects
			// contribute 0.
			unchecked
			{
				var hashCode = (name != null ? name.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ value.GetHashCode();
				hashCode = (hashCode * 397) ^ (valueExpression != null ? valueExpression.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (valueText != null ? valueText.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (unit != null ? unit.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (icon != null ? icon.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (int) thumbnailType;
				hashCode = (hashCode * 397) ^ (customThumbnailPrefab != null ? customThumbnailPrefab.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ verificationMode.GetHashCode();
				return hashCode;
			}
		}
	}
}
