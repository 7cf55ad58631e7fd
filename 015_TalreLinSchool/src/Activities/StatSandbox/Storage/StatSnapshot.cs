/*
 * One snapshot of statistics, held as an ordered list of StatSlot entries, with their maximum and
 * total computed on demand. Equality and hashing follow the slots in order, so two snapshots match
 * only when they hold equal slots in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.School.Activities.StatSandbox.Storage
{
	[Serializable]
	public class StatSnapshot : IEquatable<StatSnapshot>
	{
		[SerializeField]
		private List<StatSlot> slots = new List<StatSlot>();

		[JsonIgnore]
		public IEnumerable<StatSlot> Slots
		{
			get { return slots; }
		}
		[JsonIgnore]
		public int Max
		{
			get {
				// Enumerable.Max throws on an empty sequence, so an empty snapshot reports 0.
				if (!slots.Any())
				{
					return 0;
				}

				return slots.Max(s => s.data);
			}
		}
		[JsonIgnore]
		public int Sum
		{
			get { return slots.Sum(s => s.data); }
		}

		/// <summary>
		/// List.RemoveAt throws for any index outside 0 to Count - 1.
		/// </summary>
		public void RemoveSlotAt(int index)
		{
			slots.RemoveAt(index);

			index = index < slots.Count ? index : slots.Count - 1;
			index = index < 0 ? 0 : index;
		}

		public void AddSlot(StatSlot slot)
		{
			slots.Add(slot);
		}

		public bool Equals(StatSnapshot other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return slots.SequenceEqual(other.slots);
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (ReferenceEquals(this, obj))
			{
				return true;
			}

			if (obj.GetType() != GetType())
			{
				return false;
			}

			return Equals((StatSnapshot)obj);
		}

		public override int GetHashCode()
		{
			if (slots == null)
			{
				return 0;
			}

			// unchecked lets the 17/31 hash combination wrap on overflow instead of throwing.
			unchecked
			{
				int hash = 17;
				foreach (StatSlot slot in slots)
				{
					hash = hash * 31 + EqualityComparer<StatSlot>.Default.GetHashCode(slot);
				}
				return hash;
			}
		}
	}
}
