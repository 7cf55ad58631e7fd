using System;
using System.Collections.Generic;
using VALROVIA.Backend.UserBackend;
using Ralvania.Profiles;
using UnityEngine;

namespace TalreLin.AccountServices.Profiles
{
    /// <summary>
    /// Serializable group membership stored as profile metadata. The list is kept by Unity
    /// serialization through SerializeField.
    /// </summary>
    [Serializable]
    public class ProfileGroupMetadata : IProfileMetadata, IEquatable<IProfileMetadata>, IEquatable<ProfileGroupMetadata>
    {
        [SerializeField] List<GroupInfo> groups = new List<GroupInfo>();
        
        public IEnumerable<GroupInfo> Groups
        {
            get => groups;
            // Replaces the contents in place and keeps the same list instance. The value is copied
            // first, so a filter over the current groups or the list itself is read before Clear; a
            // null value throws from the copy and leaves the list as it was.
            set
            {
                var newGroups = new List<GroupInfo>(value);
                groups.Clear();
                groups.AddRange(newGroups);
            }
        }

        public void AddGroup(GroupInfo groupInfo) => groups.Add(groupInfo);

        public bool Equals(ProfileGroupMetadata other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            
            return Equals(Groups, other.Groups);
        }

        public bool Equals(IProfileMetadata other)
        {
            // Any metadata that is not a ProfileGroupMetadata compares unequal.
            if (Equals(other as ProfileGroupMetadata)) return true;
            return false;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            
            // Requires an exact type match, so subclass instances never compare equal to this
            // type.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ProfileGroupMetadata) obj);
        }

        public override int GetHashCode()
        {
            if (ReferenceEquals(Groups, null)) return 0;
            return Groups.GetHashCode();
        }

        public static bool operator ==(ProfileGroupMetadata left, ProfileGroupMetadata right) => Equals(left, right);
        public static bool operator !=(ProfileGroupMetadata left, ProfileGroupMetadata right) => !Equals(left, right);
    }
}
