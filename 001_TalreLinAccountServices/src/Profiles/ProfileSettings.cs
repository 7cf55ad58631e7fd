/*
 * Serializable profile metadata that keeps culture name, avatar and version in Unity-serialized
 * fields. Equality covers only culture name and avatar, so two settings that differ only in
 * version compare equal and hash alike.
 */
using System;
using System.Globalization;
using UnityEngine;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization.Metadata;

namespace TalreLin.AccountServices.Profiles
{
    [Serializable]
    public class ProfileSettings : IProfileCloudMetadata
    {
        [SerializeField] string cultureName;
        [SerializeField] string avatar;
        [SerializeField] string version;
        

        public CultureInfo Culture
        {
            // Each read builds a new CultureInfo from the stored name, and the setter keeps only
            // the culture's Name.
            get => new(cultureName);
            set => cultureName = value.Name;
        }

        public string CultureName
        {
            get => cultureName;
            set => cultureName = value;
        }
        
        public string Avatar
        {
            get => avatar;
            set => avatar = value;
        }
        
        #region IProfileVersion
        
        public string Version
        {
            get => version;
            set => version = value;
        }
        
        #endregion
        
        
        #region IEquatable

        public bool Equals(ProfileSettings other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Version is left out here and in GetHashCode, which keeps the two consistent.
            return cultureName == other.cultureName && Avatar == other.Avatar;
        }

        public bool Equals(IProfileMetadata other)
        {
            // Metadata of any other type casts to null and so compares unequal.
            return Equals(other as ProfileSettings);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so a derived instance never equals a base one.
            if (obj.GetType() != GetType()) return false;
            return Equals((ProfileSettings) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Null fields count as 0, and unchecked lets the multiply by 397 wrap instead of
                // throwing.
                return ((cultureName != null ? cultureName.GetHashCode() : 0) * 397) ^ (Avatar != null ? Avatar.GetHashCode() : 0);
            }
        }

        public static bool operator ==(ProfileSettings left, ProfileSettings right)
        {
            // This resolves to the static object.Equals, which gives true for two nulls, false for
            // one null, and otherwise calls the override above.
            return Equals(left, right);
        }

        public static bool operator !=(ProfileSettings left, ProfileSettings right)
        {
            return !Equals(left, right);
        }
        
        #endregion
    }
}
