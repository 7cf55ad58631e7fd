/*
 * Holds a profile's id, nickname and a list of polymorphic metadata that Unity serializes, with
 * metadata stored by reference so subclasses survive. Equality and hashing use only the id. The
 * metadata list is created on first access if missing, and null entries are dropped after
 * deserialization. The internal update event is reachable only through IInternalProfile and is
 * raised by its InternalUpdate method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Ralvania.Profiles
{
    [Serializable]
    public class Profile : IProfile, IEquatable<IProfile>, IInternalProfile, ISerializationCallbackReceiver
    {
        public const string DefaultId = "auto";
        public const string DefaultNickName = "";

        [SerializeField] private string id;
        [SerializeField] private string nickname;
        [SerializeReference] private List<IProfileMetadata> data;
        
        private event ProfileHandler onInternalUpdate;
        event ProfileHandler IInternalProfile.onInternalUpdate
        {
            add => onInternalUpdate += value;
            remove => onInternalUpdate -= value;
        }
        
        /// <summary>
        /// Lets a Profile be tested directly in conditions; true for any non-null reference.
        /// </summary>
        public static implicit operator bool(Profile me) {
            return me != null;
        }

        /// <summary>
        /// Metadata stays null here until the Metadata property first creates the list.
        /// </summary>
        public Profile() : this(DefaultId, DefaultNickName) { }
        
        public Profile(string id, string nickname)
        {
            this.id = id;
            this.nickname = nickname;
        }

        public Profile(string id, string nickname, IEnumerable<IProfileMetadata> profileDatas) : 
            this(id, nickname)
        {
            // Copies the given sequence into a new list, so later changes to the source do not
            // affect this profile.
            data = new List<IProfileMetadata>(profileDatas);
        }

        public string Id
        {
            get => id;
            set => id = value;
        }

        public string Nickname
        {
            get => nickname;
            set => nickname = value;
        }

        public List<IProfileMetadata> Metadata
        {
            // Assigns the created list back to the field, so every later call returns that same
            // list instance.
            get => this.data = data ?? new List<IProfileMetadata>();
        }

        void IInternalProfile.InternalUpdate()
        {
            onInternalUpdate?.Invoke(this);
        }
        
        /// <summary>
        /// Compares ids only: ("1","a") and ("1","b") count as equal despite different nicknames
        /// and metadata.
        /// </summary>
        public bool Equals(IProfile other) => id == other.Id;
        
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the same runtime type before falling back to the id comparison.
            return obj.GetType() == GetType() && Equals((IProfile) obj);
        }

        /// <summary>
        /// Hashes the id alone to match Equals; a null id hashes to 0.
        /// </summary>
        public override int GetHashCode() => id != null ? id.GetHashCode() : 0;
        
        public override string ToString() => $"Profile({id}, {nickname})";

        public void OnBeforeSerialize() { }
        public void OnAfterDeserialize()
        {
            // Clears null entries out of the deserialized list so consumers see only real metadata
            // objects.
            data.RemoveAll(metadata => metadata == null);
        }
    }
}
