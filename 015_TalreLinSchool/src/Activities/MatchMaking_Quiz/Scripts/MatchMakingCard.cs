/*
 * Serializable data for one matching card: a texture, a value string, a translation key and a list
 * of tags. Cards compare by value, and tags compare by tagValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.MatchMaking_Quiz.Scripts
{
    [Serializable]
    public partial class MatchMakingCard : IEquatable<MatchMakingCard>
    {
        [Serializable]
        public class Tag : IEquatable<Tag>
        {
            public string tagValue;
            public string tagTranslationKey;
            /// <summary>
            /// Only tagValue counts, so two tags with the same value but different translation keys
            /// are equal. GetHashCode follows the same rule, which Distinct needs to group them.
            /// </summary>
            public bool Equals(Tag other)
            {
                return other.tagValue == this.tagValue;
            }

            public override int GetHashCode()
            {
                return this.tagValue.GetHashCode();
            }
        }
        
        public Texture2D texture;
        public string value;

        public string translationKey;
        public List<Tag> tags;

        /// <summary>
        /// Cards compare by value only, like their tags.
        /// </summary>
        public bool Equals(MatchMakingCard other)
        {
            return other != null && other.value == value;
        }
    }
}
