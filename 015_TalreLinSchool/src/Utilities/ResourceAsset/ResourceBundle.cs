/*
 * Resolves aliases through a serialized alias-to-path list before calling Resources.Load, and an
 * alias with no entry is passed on as the path itself. Add keeps aliases unique by dropping any
 * existing entry first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Utilities.ResourceAsset
{
    /// <summary>
    /// Maps aliases to Resources paths, and loads the resource behind an alias.
    /// </summary>
    [CreateAssetMenu(menuName = "Studio Tools/Resources/ResourceBundle", fileName = "ResourceBundle")]
    public class ResourceBundle : ScriptableObject
    {
        [Serializable]
        public class Entry
        {
            public string alias;
            public string path;
        }

        [SerializeField] private List<Entry> entries = new List<Entry>();

        protected virtual string GetPath(string alias)
        {
            var entry = entries.Find(e => e.alias == alias);
            // Example: with the entry hero to Sprites/Hero, Load<Sprite>("hero") loads
            // Sprites/Hero, while Load<Sprite>("Sprites/Boss") has no entry and loads that path
            // directly.
            return entry != null ? entry.path : alias;
        }

        public virtual void Add(string alias, string path)
        {
            entries.RemoveAll(e => e.alias == alias);
            entries.Add(new Entry { alias = alias, path = path });
        }

        public T Load<T>(string alias) where T : UnityEngine.Object
        {
            return Resources.Load<T>(GetPath(alias));
        }
    }
}
