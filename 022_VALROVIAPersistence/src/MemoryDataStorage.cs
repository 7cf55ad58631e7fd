/*
 * Holds values in a plain dictionary in memory, with no files: Load and Save do nothing, and
 * Dispose empties the dictionary. Strings are stored in FileBaseDataStorage's StringWrapper, so
 * values written through either storage have the same shape. Get and the typed Get throw
 * KeyNotFoundException for a missing key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALROVIA.Persistence
{
    public class MemoryDataStorage : IFullDataStorage, IDisposable
    {
        private readonly Dictionary<string, object> memory;

        public MemoryDataStorage()
        {
            memory = new Dictionary<string, object>();
        }

        public event FullDataStorageEvent OnDataChanged;

        public event FullDataStorageContentEvent OnDataSaved;

        public void DeleteAll()
        {
            memory.Clear();
        }

        public void DeleteKey(string _key)
        {
            memory.Remove(_key);
        }

        public object Get(string key)
        {
            return memory[key];
        }

        public virtual T Get<T>(string key)
        {
            // A wrong type throws InvalidCastException directly; there is no reload step here.
            return (T)memory[key];
        }

        public List<string> GetAllKeys()
        {
            return memory.Keys.ToList();
        }

        public virtual string GetString(string _key, string _defaultValue = "")
        {
            if (memory.TryGetValue(_key, out object val))
            {
                // Matches by type name rather than by type, so any value whose type name contains
                // "StringWrapper" is read through a public 'wrapped' field. A null field falls
                // back to the default.
                if (val != null && val.GetType().Name.Contains(typeof(FileBaseDataStorage.StringWrapper).Name))
                {
                    return (val.GetType().GetField("wrapped", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(val) as string) ?? _defaultValue;
                }
                else if (val != null)
                {
                    // Other values come back as their ToString text, e.g. 42 gives "42".
                    return val.ToString();
                }
                else
                {
                    return _defaultValue;
                }
            }
            else
            {
                return _defaultValue;
            }
        }

        public bool HasKey(string _key)
        {
            return memory.ContainsKey(_key);
        }

        public void Load() { }

        public void Save() { }

        public void Set(string key, object value)
        {
            memory[key] = value;
        }

        public void SetString(string key, string value)
        {
            Set(key, new FileBaseDataStorage.StringWrapper(value));
        }

        public void Dispose()
        {
            memory.Clear();
        }
    }
}
