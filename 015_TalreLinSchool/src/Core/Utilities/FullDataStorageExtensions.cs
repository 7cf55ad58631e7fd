using System;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.AccountServices.Utilities
{
    /// <summary>
    /// Typed reads that do not throw: an entry that is missing or cannot be read as T gives the
    /// default value (and TryGetSafe tells the caller, which may delete the bad entry).
    /// </summary>
    public static class FullDataStorageExtensions
    {
        public static T GetSafe<T>(this IFullDataStorage storage, string key)
        {
            storage.TryGetSafe(key, out T value);
            return value;
        }

        public static T GetOrCreateSafe<T>(this IFullDataStorage storage, string key) where T : new()
        {
            return storage.TryGetSafe(key, out T value) ? value : new T();
        }

        public static bool TryGetSafe<T>(this IFullDataStorage storage, string key, out T value, Action<string, Exception> onFailure = null)
        {
            value = default;
            if (!storage.HasKey(key))
                return false;
            Exception error = null;
            try
            {
                value = storage.Get<T>(key);
            }
            catch (Exception e)
            {
                error = e;
            }
            if (value != null)
                return true;
            Debug.LogWarning($"Could not read {typeof(T).Name} from storage key {key}: {error?.Message}");
            onFailure?.Invoke(key, error);
            return false;
        }
    }
}
