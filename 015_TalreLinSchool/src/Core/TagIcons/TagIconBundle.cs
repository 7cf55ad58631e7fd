/*
 * Builds tag GameObjects from tag strings. Strings that parse as integers become a text prefab
 * showing the number. Any other string is resolved through the alias table to a key, and its icon
 * texture is found by case-insensitive name match and applied to an icon prefab. An unknown icon
 * yields null instead of an object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Core.TagIcons
{
    [CreateAssetMenu(
         menuName = "TalreLin/School/Create TagIconBundle"
         , fileName = "TagIconBundle"
         , order = 10)]
    public class TagIconBundle : ScriptableObject
    {
        [Inject] IInstantiator instantiator;

        [Serializable]
        class Alias
        {
            public string key;
            public List<string> alias;
        }

        [SerializeField] List<Texture2D> tagIcons = null;
        [SerializeField] List<Alias> aliases = null;

        [SerializeField] GameObject tagPrefab = null;
        [SerializeField] GameObject tagValuablePrefab = null;

        public bool IsPresent(string element)
        {
            return GetElement(element) != null;
        }

        public Texture2D GetElement(string name)
        {
            string unAliasName = GetKeyFromAlias(name);
            // The comparison ignores case, so "Star" matches a texture named "star". Only the
            // first match is returned.
            return tagIcons.FirstOrDefault(icon => string.Compare(icon.name, unAliasName, true) == 0);
        }

        public GameObject CreateTag(string tag)
        {
            GameObject result = null;
            // Any int.TryParse-able string takes the numeric branch, including "-3", and never
            // consults the icons.
            if (int.TryParse(tag, out int tValue))
            {
                result = CreateIntTag(tValue);
            }
            else
            {
                var tex = GetElement(tag);
                if (tex == null)
                {
                    // The method returns null when no icon matches, so callers must check the
                    // result.
                    return result;
                }

                result = instantiator.InstantiatePrefab(tagPrefab);
                // The object is named by the resolved key, not by the alias that was passed in.
                result.name = GetKeyFromAlias(tag);
                result.GetComponentRecu<Renderer>().GetMat().mainTexture = tex;
            }

            return result;
        }

        string GetKeyFromAlias(string alias)
        {
            // Alias matching is exact and case-sensitive, and the first entry listing the alias
            // wins. An unlisted name passes through unchanged.
            var aliasEntry = aliases.FirstOrDefault(x => x.alias.Contains(alias));
            if (aliasEntry == null)
            {
                return alias;
            }

            return aliasEntry.key;
        }

        GameObject CreateIntTag(int value)
        {
            var result = instantiator.InstantiatePrefab(tagValuablePrefab);
            result.name = value.ToString();
            result.GetComponentRecu<TextMesh>().text = value.ToString();
            return result;
        }
    }

}
