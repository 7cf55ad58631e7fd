/*
 * Stores activity progress records keyed by each record's name, and converts them between a lookup
 * dictionary and a flat list so that both Unity's serializer and Json.NET can persist them. Before
 * writing, the list is refilled from the dictionary. After reading, the dictionary is rebuilt from
 * the list and the list is emptied. Unity's post-read callback only raises a flag, and the rebuild
 * happens on the next access through ProgressionMap. Every query and mutation goes through that
 * property, so callers never see a dictionary that is out of date.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Activities;
using Newtonsoft.Json;
using UnityEngine;

namespace TalreLin.School.Core.Progression
{
    [System.Serializable]
    public class ProgressionStatus : ISerializationCallbackReceiver, System.IEquatable<ProgressionStatus>
    {
        /// <summary>
        /// The live store is keyed by ActivityProgression.name. Json.NET skips it, so its contents
        /// persist only through progressionValues.
        /// </summary>
        [JsonIgnore]
        Dictionary<string, ActivityProgression> progressionMap = new Dictionary<string, ActivityProgression>();

        /// <summary>
        /// This list is only a transfer buffer. It holds data between OnBeforeSerialize and the
        /// next rebuild, and is empty the rest of the time.
        /// </summary>
        [SerializeReference]
        List<ActivityProgression> progressionValues = new List<ActivityProgression>();

        /// <summary>
        /// Json.NET invokes these attributed callbacks, so a JSON round trip follows the same
        /// flatten-then-rebuild path as Unity's.
        /// </summary>
        [System.Runtime.Serialization.OnSerializing]
        public void OnBeforeSerialize(System.Runtime.Serialization.StreamingContext context)
        {
            OnBeforeSerialize();
        }

        [System.Runtime.Serialization.OnDeserialized]
        public void OnAfterSerialize(System.Runtime.Serialization.StreamingContext context)
        {
            RecreateDictionary();
        }

        // During serialization we use Unity's serializer through the SerializeReference list.
        // The Unity serializer then calls this, so that we can convert the dictionary into a format that Unity serializer
        // can serialize.
        public void OnBeforeSerialize()
        {
            // Any pending rebuild is applied first. Otherwise a list that has just been
            // deserialized would be overwritten with the contents of the stale dictionary.
            RecreateDictionaryIfNecessary();

            // Make sure that all list members are properly set, since deserialization later on will use them to recreate the dictionary
            if (progressionValues == null)
            {
                progressionValues = new List<ActivityProgression>();
            }

            if (progressionMap == null)
            {
                progressionMap = new Dictionary<string, ActivityProgression>();
            }
            
            // The list is rebuilt in full each time, so records removed from the dictionary do not
            // persist.
            progressionValues.Clear();
            progressionValues.AddRange(progressionMap.Values);
        }

        // Unity uses this to recreate the dictionary once serialization is done.
        public void OnAfterDeserialize()
        {
            // This only marks the dictionary as stale. The rebuild itself runs on the next
            // ProgressionMap access or OnBeforeSerialize.
            shouldRecreateDictionary = true;
        }

        bool shouldRecreateDictionary;

        void RecreateDictionaryIfNecessary()
        {
            if (shouldRecreateDictionary)
            {
                RecreateDictionary();
                shouldRecreateDictionary = false;
            }
        }

        void RecreateDictionary()
        {
            if (progressionMap == null)
            {
                progressionMap = new Dictionary<string, ActivityProgression>();
            }
            else
            {
                progressionMap.Clear();
            }

            // Dictionary.Add throws if two list entries share a name, so the serialized list must
            // hold unique names.
            for (var i = 0; i != progressionValues.Count; i++)
            {
                progressionMap.Add(progressionValues[i].name, progressionValues[i]);
            }
            
            // The list is emptied after the rebuild, so the same records are not carried twice.
            progressionValues.Clear();
        }

        public Dictionary<string, ActivityProgression> ProgressionMap
        {
            get
            {
                RecreateDictionaryIfNecessary();
                return progressionMap;
            }
        }

        public bool HasProgression(string id)
        {
            return ProgressionMap.ContainsKey(id);
        }

        public void SetProgression(ActivityProgression progression)
        {
            // The record's name is the key, and a record with an existing name replaces the old
            // one.
            ProgressionMap[progression.name] = progression;
        }
        
        public void RemoveProgression(string id)
        {
            ProgressionMap.Remove(id);
        }

        public T GetProgression<T>(string id)
            where T : ActivityProgression
        {
            ProgressionMap.TryGetValue(id, out var progression);
            // This returns null both when the id is absent and when the stored record is not a T.
            return progression as T;
        }

        public IEnumerable<T> GetProgressions<T>()
            where T : ActivityProgression
        {
            return
                from config in ProgressionMap.Values.OfType<T>()
                select config;
        }

        public bool Equals(ProgressionStatus other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The comparison runs pairwise over key/value pairs in enumeration order, so two maps
            // with the same entries in a different order compare unequal. Values are compared with
            // their own Equals.
            return ProgressionMap.SequenceEqual(other.ProgressionMap);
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

            return Equals((ProgressionStatus)obj);
        }

        public override int GetHashCode()
        {
            // The hash comes from the dictionary reference, not from its contents.
            return (progressionMap != null ? progressionMap.GetHashCode() : 0);
        }
    }
}
