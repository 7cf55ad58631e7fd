/*
 * Lets Unity's JsonUtility, which only handles objects at the top level, read and write top-level
 * JSON arrays. It does this by wrapping the array in an object with a single "items" field.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

using TalreLin.AccountServices.AppVersion;

namespace TalreLin.AccountServices.AppVersion.JsonArrayUtility
{
    public static class JsonArrayUtility
    {
        private const string replacementPattern = @"^\s*{\s*""items"":\s*(?<json>.+?)\s*}\s*$";
        private const string replacer = "${json}";

        public static T[] FromJsonArray<T>(string json)
        {
            // For example, "[1,2]" is parsed as {"items": [1,2]}, and the wrapper's items array is
            // returned.
            JsonArrayWrapper<T> wrapper = JsonUtility.FromJson<JsonArrayWrapper<T>>("{\"items\": " + json + "}");

            return wrapper.items;
        }

        public static string ToJsonArray<T>(T[] array, bool prettyPrint = false)
        {
            JsonArrayWrapper<T> wrapper = new JsonArrayWrapper<T>
            {
                items = array
            };

            string jsonObject = JsonUtility.ToJson(wrapper, prettyPrint);

            // Strips the wrapper again: {"items":[1,2]} becomes [1,2]. Singleline lets the
            // captured value span lines when prettyPrint is on, and the anchors make it end at the
            // final closing brace.
            return Regex.Replace(jsonObject, replacementPattern, replacer, RegexOptions.Singleline);
        }

        [Serializable]
        private class JsonArrayWrapper<T>
        {
            [SerializeField] public T[] items;
        }
    }
}
