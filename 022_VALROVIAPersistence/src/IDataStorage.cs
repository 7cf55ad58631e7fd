/*
 * Declares a string-only storage contract and an extended one that adds object values, change and
 * save events, and explicit Save and Load. Both are keyed by plain strings.
 */
using System.Collections.Generic;

namespace VALROVIA.Persistence
{

    public delegate void FullDataStorageEvent(IFullDataStorage source);

    public interface IDataStorage
    {
        void SetString(string key, string value);

        string GetString(string _key, string _defaultValue = "");

        bool HasKey(string _key);

        void DeleteKey(string _key);

        void DeleteAll();

        List<string> GetAllKeys();
    }

    public interface IFullDataStorage : IDataStorage
    {
        event FullDataStorageEvent OnDataChanged;

        event FullDataStorageContentEvent OnDataSaved;

        void Set(string key, object value);

        object Get(string key);

        T Get<T>(string key);

        void Save();

        void Load();
    }
}
