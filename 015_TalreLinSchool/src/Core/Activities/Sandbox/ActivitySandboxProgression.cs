/*
 * Stores a sandbox activity's progression as achievement records keyed by guid and derives a
 * completion percentage from them. Around serialization it converts the dictionary to and from a
 * list. Unity's callbacks and the OnSerializing/OnDeserialized hooks both route through
 * OnBeforeSerialize and OnAfterDeserialize. The list is filled just before writing and emptied
 * again once the dictionary is rebuilt.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using VALROVIA.Achievements;

namespace TalreLin.School.Core.Activities.Sandbox
{
    [System.Serializable]
    public class ActivitySandboxProgression : ActivityProgression, ISerializationCallbackReceiver, System.IEquatable<ActivitySandboxProgression>
    {
        #region Properties

        [JsonIgnore]
        public Dictionary<string, AchievementData> Achievements
        {
            // Recreates the dictionary if the field is null, so callers always get a dictionary.
            get { return this.achievements ?? (this.achievements = new Dictionary<string, AchievementData>()); }
        }
        
        public int ProgressionPercent
        {
            get
            {
                // Any earned star counts as complete, whatever the achievement records say.
                if (this.stars >= 1)
                {
                    return 100;
                }
        
                if (this.Achievements == null || this.Achievements.Count <= 0)
                {
                    return 0;
                }
        
                var achievementsAccomplished = this.Achievements.Values.Count(data => data.accomplished);
                // Example: 2 of 3 accomplished gives 66.67, rounded to 67; the clamp keeps the
                // result within 0 to 100.
                return Mathf.RoundToInt(Mathf.Clamp((float)achievementsAccomplished / this.Achievements.Count * 100, 0, 100));
            }
        }
        
        #endregion

        [JsonIgnore]
        Dictionary<string, AchievementData> achievements = new Dictionary<string, AchievementData>();

        [SerializeField]
        List<AchievementData> achievementDatas = new List<AchievementData>();

        public Dictionary<string, bool> ToReducedMap()
        {
            // Keys come from each record's guid rather than the dictionary key; a repeated guid
            // makes ToDictionary throw.
            return this.Achievements.Values.ToDictionary(data => data.guid, data => data.accomplished);
        }

        public void OnBeforeSerialize()
        {
            this.achievementDatas = this.achievementDatas ?? new List<AchievementData>();
            this.achievementDatas.Clear();
            this.achievementDatas.AddRange(this.Achievements.Values);
        }

        public void OnAfterDeserialize()
        {
            // Dictionary.Add throws if the list holds the same guid twice.
            this.Achievements.Clear();

            foreach (var data in this.achievementDatas)
            {
                this.Achievements.Add(data.guid, data);
            }

            // The list is emptied once the dictionary is rebuilt, so the dictionary is the only
            // live copy.
            this.achievementDatas.Clear();
        }

        [System.Runtime.Serialization.OnSerializing]
        internal void OnBeforeSerialize(System.Runtime.Serialization.StreamingContext context)
        {
            OnBeforeSerialize();
        }

        [System.Runtime.Serialization.OnDeserialized]
        internal void OnAfterSerialize(System.Runtime.Serialization.StreamingContext context)
        {
            OnAfterDeserialize();
        }

        #region Comparison

        public bool Equals(ActivitySandboxProgression other)
        {
            if (other == null)
            {
                return false;
            }
            
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (base.Equals(other))
            {
                // Entries are compared in dictionary enumeration order, key by key and then
                // accomplished flag by flag; other record fields are ignored.
                var sequenceEqual = this.achievements.Select(a => a.Key).SequenceEqual(other.achievements.Select(a => a.Key));
                return sequenceEqual && this.achievements.Select(a => a.Value.accomplished).SequenceEqual(other.achievements.Select(a=> a.Value.accomplished));
            }

            return false;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type match is required, so an instance of a subclass never equals a plain
            // instance.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((ActivitySandboxProgression) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Per-entry hashes are summed, so entry order does not change the result;
                // unchecked lets the sum and the 397 multiplications wrap on overflow.
                return (base.GetHashCode() * 397) ^ (this.achievements != null ? this.achievements.Aggregate(0, (hash, a) => hash + ((a.Key.GetHashCode() * 397) ^ (a.Value.accomplished ? 1 : 0))) : 0);
            }
        }
        #endregion


    }
}
