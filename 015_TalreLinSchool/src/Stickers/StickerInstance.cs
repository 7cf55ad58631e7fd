/*
 * Holds one placed copy of a sticker: the sticker it copies, a per-sticker id, its parent and
 * desktop, its position, sibling order, flip state and a list of attached components. The Unity
 * serialization hooks and the Newtonsoft JSON hooks both rebuild the derived UniqueId, `{sticker
 * name}_{id}`, after a write or a read. After a read they also point every component back at its
 * owning instance. The sticker is kept as a name string, so an instance read back from storage can
 * be linked to a live Sticker by that name later. Equality compares the stored fields one by one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.School.Stickers
{
	[Serializable]
	public class StickerInstance : ISerializationCallbackReceiver, IEquatable<StickerInstance>
	{
		/// <summary>
		/// The live sticker asset. Neither serializer stores it, so after a read it stays empty
		/// until something sets Sticker; only the name in sticker survives.
		/// </summary>
		[JsonIgnore] private Sticker stickerObject;

		[JsonIgnore] public Sticker Sticker
		{
			get { return stickerObject; }
			internal set { stickerObject = value; }
		}

		/// <summary>
		/// Stored sticker name, refreshed from the live sticker in OnBeforeSerialize. It is what
		/// lets a read-back instance find its Sticker again.
		/// </summary>
		[SerializeField] private string sticker;
		/// <summary>
		/// Uses Unity's object truth test, so a missing or destroyed sticker falls back to the
		/// stored name.
		/// </summary>
		[JsonIgnore] public string StickerName => stickerObject ? stickerObject.name : sticker;

		[SerializeField] private int id;
		/// <summary>
		/// Neither serializer stores this; it is rebuilt from the name and the id, e.g. sticker
		/// "star" with id 3 gives "star_3".
		/// </summary>
		[JsonIgnore] public string UniqueId { get; private set; }
		
		public const string DefaultParentId = "default";
		[SerializeField] private string parent = DefaultParentId;
		[JsonIgnore] public string ParentId
		{
			get => parent;
			set => parent = value;
		}
		
		[SerializeField] private int desktop;
		[JsonIgnore] public int DesktopIndex
		{
			get => desktop;
			set => desktop = value;
		}
		
		public StickerInstance()
		{
		}

		public StickerInstance(Sticker sticker, int id)
		{
			stickerObject = sticker;
			this.id = id;
			UniqueId = $"{stickerObject.name}_{id}";
		}

		/// <summary>
		/// Position is exposed as a Vector3 but kept as this Vector2, so setting it drops z and
		/// reading it returns z = 0.
		/// </summary>
		[JsonIgnore] [SerializeField] private Vector2 pos;
		[JsonIgnore] public Vector3 Position
		{
			get => pos;
			set => pos = value;
		}

		[SerializeField] private int index;

		[JsonIgnore] public int SiblingIndex
		{
			get => index;
			set => index = value;
		}

		[SerializeField] private bool flipped;
		[JsonIgnore] public bool Flipped
		{
			get => flipped;
			set => flipped = value;
		}

		[SerializeReference] private List<StickerInstanceComponent> components;

		[JsonIgnore]
		private List<StickerInstanceComponent> Components => components ?? (components = new List<StickerInstanceComponent>());

		#region vector

		#region Serialization

		/// <summary>
		/// x and y carry pos through a Newtonsoft write or read, since pos itself is marked
		/// JsonIgnore.
		/// </summary>
		private float x;
		private float y;

		[OnSerializing]
		internal void OnBeforeSerialize(StreamingContext context)
		{
			x = pos.x;
			y = pos.y;
			// Also runs the Unity callback, so a JSON write refreshes sticker and UniqueId as
			// well.
			OnBeforeSerialize();
		}
		
		[OnDeserialized]
		internal void OnAfterDeserialize(StreamingContext context)
		{
			pos.x = x;
			pos.y = y;
			OnAfterDeserialize();
		}

		#endregion

		#endregion

		#region ISerializationCallbackReceiver Members

		public void OnBeforeSerialize()
		{
			sticker = this.Sticker ? this.Sticker.name : sticker;
			UniqueId = $"{sticker}_{id}";
		}
		
		public void OnAfterDeserialize()
		{
			// Goes through Components rather than components, so a null list from storage becomes
			// an empty one instead of failing. Each component gets its back reference here,
			// because that reference is never stored.
			foreach( var c in Components )
				c.instance = this;
			
			UniqueId = $"{sticker}_{id}";
		}

		#endregion

		#region components

		public T GetComponent<T>()
			where T : StickerInstanceComponent
		{
			// Matches the exact runtime type only, so an instance of a subclass of T is not found;
			// returns null when nothing matches.
			return (T)Components.Find(c => c.GetType() == typeof(T));
		}

		public T AddComponent<T>()
			where T : StickerInstanceComponent
		{
			return AddComponent(Activator.CreateInstance<T>());
		}

		public T AddComponent<T>(T component)
			where T : StickerInstanceComponent
		{
			// Contains uses Equals, which StickerInstanceComponent does not override, so only
			// adding the same object twice throws.
			if( Components.Contains(component) )
				throw new ArgumentException($"Component {component.GetType()} already contained");
			component.instance = this;
			Components.Add(component);
			return component;
		}

		#endregion
		
		#region Equality members

		public bool Equals(StickerInstance other)
		{
			if( other == null )
				return false;

			if( ReferenceEquals(this, other) )
				return true;

			// Compares the stored name rather than the live Sticker, and compares the components
			// in order.
			return sticker == other.sticker &&
			       id == other.id &&
			       parent == other.parent &&
			       desktop == other.desktop &&
			       pos.Equals(other.pos) &&
			       index == other.index &&
			       flipped == other.flipped &&
			       Components.SequenceEqual(other.Components);
		}

		public override bool Equals(object obj)
		{
			if( obj == null )
				return false;

			if( ReferenceEquals(this, obj) )
				return true;

			if( obj.GetType() != GetType() )
				return false;

			return Equals((StickerInstance)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = (sticker != null ? sticker.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ id.GetHashCode();
				hashCode = (hashCode * 397) ^ (parent != null ? parent.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ desktop;
				hashCode = (hashCode * 397) ^ pos.GetHashCode();
				hashCode = (hashCode * 397) ^ index;
				hashCode = (hashCode * 397) ^ flipped.GetHashCode();
				hashCode = (hashCode * 397) ^ (components != null ? components.GetHashCode() : 0);
				return hashCode;
			}
		}

		#endregion
	}

	[Serializable]
	public class StickerInstanceComponent
	{
		[JsonIgnore] internal StickerInstance instance;
	}
}
