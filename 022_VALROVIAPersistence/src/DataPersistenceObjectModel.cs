/*
 * Holds the string-to-object map that file storage saves and loads. For Unity serialization, the
 * map is copied into parallel key and value lists before serializing. After deserializing, a flag
 * makes the next GetData rebuild the map from those lists. Newtonsoft ignores the lists and writes
 * the private map directly when its resolver includes non-public members. GetData is the only
 * access to the map, so a pending rebuild happens before any caller sees it.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Persistence
{
    [Serializable]
    public class DataPersistenceObjectModel : ISerializationCallbackReceiver
    {
        private Dictionary<string, object> _data = new Dictionary<string, object>();

        [JsonIgnore]
        [SerializeField]
        private List<string> dataKeys = new List<string>();
        /// <summary>
        /// SerializeReference lets Unity keep the runtime type of each object value.
        /// </summary>
        [JsonIgnore]
        [SerializeReference]
        private List<object> dataValues = new List<object>();

        [JsonIgnore]
        private bool shouldRecreateDictionary = false;

        public void OnBeforeSerialize()
        {
            DumpData(nameof(OnBeforeSerialize));
            dataKeys.Clear();
            dataValues.Clear();
            dataKeys.AddRange(GetData().Keys);
            dataValues.AddRange(GetData().Values);
        }

        public void OnAfterDeserialize()
        {
            // The map is not rebuilt here; the rebuild waits for the next GetData call.
            shouldRecreateDictionary = true;
            DumpData(nameof(OnAfterDeserialize));
        }

        private void DumpData(string where)
        {
        }

        private void RecreateDictionary()
        {
            if (_data == null)
            {
                _data = new Dictionary<string, object>();
            }
            else
            {
                _data.Clear();
            }

            DumpData(nameof(RecreateDictionary));

            {
                // Pairs entries by index up to the shorter list: 3 keys and 2 values give 2
                // entries. A repeated key makes Add throw ArgumentException.
                for (int i = 0; i != Math.Min(dataKeys.Count, dataValues.Count); i++)
                {
                    _data.Add(dataKeys[i], dataValues[i]);
                }
                // Emptying the lists leaves the map as the only copy until OnBeforeSerialize fills
                // them again.
                dataKeys.Clear();
                dataValues.Clear();
            }
        }

        public Dictionary<string, object> GetData()
        {

            if (shouldRecreateDictionary)
            {
                RecreateDictionary();
                // Resetting the flag means later calls return the same map instead of rebuilding
                // and clearing it.
                shouldRecreateDictionary = false;
            }
            else if (_data == null)
            {
                Debug.LogException(new InvalidOperationException("BugFix: something really wrong: shouldRecreateDictionary if false but _data is null"));
            }

            return _data;
        }
    }
}
