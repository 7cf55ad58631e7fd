/*
 * Stores string values in Unity PlayerPrefs under a prefix set per instance. PlayerPrefs cannot
 * list its keys, so the class keeps its own list of the keys it wrote. That list lives in memory
 * and is mirrored into PlayerPrefs as one '+'-joined string under the prefixed KEYS_DATA entry.
 * The constructor reads the list back, and each new key or deletion rewrites it. ForceSave writes
 * the pending PlayerPrefs changes out immediately. DataPersistence2 has the same logic behind an
 * Initialize call, and its Obsolete attribute with error true makes any reference to it a compile
 * error.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;


namespace VALROVIA.Persistence
{
    using System;

    public class DataPersistence : IDataStorage
    {
        /// <summary>
        /// Holds unprefixed keys in insertion order and is the source for GetAllKeys and DeleteAll.
        /// </summary>
        List<string> m_LKeys = new List<string>();
        private string m_Prefix;

        /// <summary>
        /// Name of the entry that holds the key list. It also goes through Prefix, so each prefix
        /// gets its own list.
        /// </summary>
        private string m_KeyPrefixRepo = "KEYS_DATA";

        public DataPersistence (String _prefix)
        {
            m_Prefix = _prefix;
            // Loading here lets a new instance with the same prefix see keys written in earlier
            // sessions.
            LoadKeys();
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(Prefix(key), value);
            // Only a key not seen before rewrites the list; overwriting a value leaves the list
            // untouched.
            if (!m_LKeys.Contains(key))
            {
                m_LKeys.Add(key);
                SaveKeys();
            }
        }

        public string GetString(string _key, string _defaultValue = "")
        {
            return PlayerPrefs.GetString(Prefix(_key), _defaultValue);
        }

        public bool HasKey(string _key)
        {
            return PlayerPrefs.HasKey(Prefix(_key));
        }

        public void DeleteKey(string _key)
        {
            // The check is against PlayerPrefs: when that entry is absent, nothing is removed from
            // the list either.
            if (HasKey(_key))
            {
                PlayerPrefs.DeleteKey(Prefix(_key));
                m_LKeys.Remove(_key);
                SaveKeys();
            }
        }

        public void DeleteAll()
        {
            // Removes only the keys this instance has listed, so entries under other prefixes
            // stay. The list entry itself is rewritten as empty rather than deleted.
            foreach (var key in m_LKeys)
            {
                PlayerPrefs.DeleteKey(Prefix(key));
            }
            m_LKeys.Clear();
            SaveKeys();
        }

        public List<string> GetAllKeys()
        {
            // Returns a copy, so callers cannot change the tracked list.
            var result = new List<string>();
            result.AddRange(m_LKeys);
            return result;
        }

        public void ForceSave()
        {
            PlayerPrefs.Save();
        }

        private string Prefix(string _key)
        {
            // Plain concatenation with no separator: prefix "P1_" and key "score" give "P1_score".
            return m_Prefix + _key;
        }

        private void SaveKeys()
        {
            PlayerPrefs.SetString(Prefix(m_KeyPrefixRepo), string.Join("+", m_LKeys.ToArray()));
        }

        private void LoadKeys()
        {
            if (PlayerPrefs.HasKey(Prefix(m_KeyPrefixRepo)))
            {
                m_LKeys.Clear();
                // Splits the stored string back into keys, e.g. "a+b" becomes ["a", "b"].
                string[] keys = PlayerPrefs.GetString(Prefix(m_KeyPrefixRepo)).Split('+');
                m_LKeys.AddRange(keys.ToList());
            }
        }
    }

#region previousType
    [Obsolete("Use DataPersistence as Zenject supports injecting arguments to constructor", true)]
    public class DataPersistence2 : IDataStorage
    {
        List<string> m_LKeys = new List<string>();
        private string m_Prefix;

        private string m_KeyPrefixRepo = "KEYS_DATA";

        public void Initialize(string _prefix)
        {
            m_Prefix = _prefix;
            LoadKeys();
        }

        public void SetString(string key, string value)
        {
            PlayerPrefs.SetString(Prefix(key), value);
            if (!m_LKeys.Contains(key))
            {
                m_LKeys.Add(key);
                SaveKeys();
            }
        }

        public string GetString(string _key, string _defaultValue = "")
        {
            return PlayerPrefs.GetString(Prefix(_key), _defaultValue);
        }

        public bool HasKey(string _key)
        {
            return PlayerPrefs.HasKey(Prefix(_key));
        }

        public void DeleteKey(string _key)
        {
            if (HasKey(_key))
            {
                PlayerPrefs.DeleteKey(Prefix(_key));
                m_LKeys.Remove(_key);
                SaveKeys();
            }
        }

        public void DeleteAll()
        {
            // Unlike DataPersistence.DeleteAll, this clears every PlayerPrefs entry whatever its
            // prefix, then writes an empty key list.
            PlayerPrefs.DeleteAll();
            m_LKeys.Clear();
            SaveKeys();
        }

        public List<string> GetAllKeys()
        {
            var result = new List<string>();
            result.AddRange(m_LKeys);
            return result;
        }

        public void ForceSave()
        {
            PlayerPrefs.Save();
        }

        private string Prefix(string _key)
        {
            return m_Prefix + _key;
        }

        private void SaveKeys()
        {
            PlayerPrefs.SetString(Prefix(m_KeyPrefixRepo), string.Join("+", m_LKeys.ToArray()));
        }

        private void LoadKeys()
        {
            if (PlayerPrefs.HasKey(Prefix(m_KeyPrefixRepo)))
            {
                m_LKeys.Clear();
                string[] keys = PlayerPrefs.GetString(Prefix(m_KeyPrefixRepo)).Split('+');
                m_LKeys.AddRange(keys.ToList());
            }
        }
    }
    #endregion
}
