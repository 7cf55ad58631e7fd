/*
 * Holds a list of StatSnapshot objects and the index of the current one. Current is null while the
 * list is empty. Removing a snapshot clamps the index back into range. Equality and hashing cover
 * both the index and the snapshots in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.School.Activities.StatSandbox.Storage
{
	[Serializable]
	public class StatState : IEquatable<StatState> 
	{
		[SerializeField]
		private int currentSnapshotIndex;
		[SerializeField]
		private List<StatSnapshot> snapshots = new List<StatSnapshot>();

		[JsonIgnore]
		public StatSnapshot Current
		{
			get
			{
				if (!snapshots.Any())
				{
					return null;
				}

				return snapshots[currentSnapshotIndex];
			}
		}
		[JsonIgnore]
		public IEnumerable<StatSnapshot> Snapshots
		{
			get { return snapshots; }
		}

		/// <summary>
		/// Throws ArgumentException for any index outside the list, which includes every index on
		/// an empty list.
		/// </summary>
		public void SetCurrentSnapshotIndex(int index)
		{
			if (index < 0 || index >= snapshots.Count)
			{
				throw new ArgumentException(string.Format("Invalid index {0}", index));
			}

			currentSnapshotIndex = index;
		}

		/// <summary>
		/// Appends an empty snapshot without moving the current index to it.
		/// </summary>
		public void AddSnapshot()
		{
			snapshots.Add(new StatSnapshot());
		}

		public void RemoveSnapshotAt(int index)
		{
			snapshots.RemoveAt(index);

			// Clamps the index after removal: with 3 snapshots and index 2, removing one leaves a
			// count of 2, so the index becomes 1; emptying the list gives -1, which is reset to 0.
			currentSnapshotIndex = currentSnapshotIndex >= snapshots.Count ? snapshots.Count - 1 : currentSnapshotIndex;
			currentSnapshotIndex = currentSnapshotIndex < 0 ? 0 : currentSnapshotIndex;
		}

		public bool Equals(StatState other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			return
				currentSnapshotIndex == other.currentSnapshotIndex &&
				snapshots.SequenceEqual(other.snapshots);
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

			return Equals((StatState)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return (currentSnapshotIndex * 397) ^ (snapshots != null ? snapshots.Aggregate(0, (h, s) => (h * 397) ^ (s != null ? s.GetHashCode() : 0)) : 0);
			}
		}
		
	}
}
