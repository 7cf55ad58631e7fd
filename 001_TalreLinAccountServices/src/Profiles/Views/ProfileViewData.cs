/*
 * Holds the display data for one profile: id, name, avatar, selection and interaction flags, and
 * the groups it belongs to. A Group can be built from a backend GroupInfo by implicit conversion.
 * Groups compare by value over id, name and code, so separate instances with equal fields count as
 * equal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Backend.UserBackend;

namespace TalreLin.AccountServices.Profiles.Views
{
    [System.Serializable]
    public struct ProfileViewData
    {
        [Serializable]
        public class Group : IEquatable<Group>
        {
            public string id;
            public string name;
            public string code;

            /// <summary>
            /// Copies Id, Code and Name; no other GroupInfo data is kept.
            /// </summary>
            public static implicit operator Group(GroupInfo groupInfo)
            {
                var g = new Group();
                g.id = groupInfo.Id;
                g.code = groupInfo.Code;
                g.name = groupInfo.Name;
                return g;
            }

            public bool Equals(Group other)
            {
                if (other is null)
                {
                    return false;
                }

                if (ReferenceEquals(this, other))
                {
                    return true;
                }

                return this.name == other.name && this.id == other.id && this.code == other.code;
            }

            public override bool Equals(object obj)
            {
                if (obj is null)
                {
                    return false;
                }

                if (ReferenceEquals(this, obj))
                {
                    return true;
                }

                // Requiring the exact same type stops a derived instance from being treated as
                // equal to a plain Group.
                if (obj.GetType() != this.GetType())
                {
                    return false;
                }
                
                return Equals((Group)obj);
            }

            /// <summary>
            /// Hashes the same three fields that Equals compares, so equal groups land in the same
            /// bucket of sets and dictionaries.
            /// </summary>
            public override int GetHashCode()
            {
                return (id, name, code).GetHashCode();
            }
        }

        public string id;
        public string name;
        public Sprite avatar;
        public bool selected;
        public bool interactable;
        
        /// <summary>
        /// Null in a default-constructed struct, so code that reads the groups must allow for that.
        /// </summary>
        public List<Group> groups;

        public string FullName => this.name;
    }
}
