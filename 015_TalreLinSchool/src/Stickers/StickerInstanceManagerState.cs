/*
 * Wraps the list of sticker instances that StickerInstanceManager saves and loads as one object.
 * The enumerable constructor copies the sequence into a new list, so later changes to the
 * manager's map do not alter this snapshot, though the instance objects themselves are shared. Two
 * states are equal when their instances match in the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.School.Stickers
{
	[Serializable]
	public class StickerInstanceManagerState : IEquatable<StickerInstanceManagerState>
	{
		[SerializeField] private List<StickerInstance> instances;
		[JsonIgnore] public List<StickerInstance> Instances
		{
			get => instances;
			set => instances = value;
		}

		public StickerInstanceManagerState()
		{
			instances = new List<StickerInstance>();
		}

		public StickerInstanceManagerState(IEnumerable<StickerInstance> instances)
		{
			this.instances = instances.ToList();
		}

		#region Equality members

		public bool Equals(StickerInstanceManagerState other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return instances.SequenceEqual(other.instances);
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

			return Equals((StickerInstanceManagerState) obj);
		}

		public override int GetHashCode()
		{
			if (instances == null)
				return 0;
			unchecked
			{
				// An empty list hashes to 17 and a null list to 0; order matters here, as it does
				// in Equals.
				int hash = 17;
				foreach (var instance in instances)
					hash = hash * 31 + (instance != null ? instance.GetHashCode() : 0);
				return hash;
			}
		}

		#endregion
	}

}
