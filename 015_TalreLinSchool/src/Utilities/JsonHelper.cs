/*
 * Wraps arrays in a serializable object before calling JsonUtility, since JsonUtility cannot read
 * or write a bare array as the top-level value. One-dimensional arrays go into a single Items
 * field. Jagged two-dimensional arrays are flattened row by row into Items, with ItemsCounts
 * recording each row's length so FromJson2D can cut them back apart.
 */
using System;
using UnityEngine;

namespace TalreLin.School.Utilities
{
    /// <summary>
    /// Helper Class to allow JSON-Serialisation and Deserialisation of Arrays and Lists.
    /// https://stackoverflow.com/questions/36239705/serialize-and-deserialize-json-and-json-array-in-unity
    /// </summary>
    public static class JsonHelper
    {
        #region 1D

        // Single Dimensional
        public static T[] FromJson1D<T>(string json)
        {
            // The input must be an object with an Items field, as ToJson1D writes it, not a bare
            // JSON array.
            return JsonUtility.FromJson<Wrapper1D<T>>(json).Items;
        }

        public static string ToJson1D<T>(T[] array)
        {
            var container = new Wrapper1D<T> { Items = array };
            return JsonUtility.ToJson(container);
        }

        // Internal Class
        [Serializable]
        private class Wrapper1D<T>
        {
            public T[] Items;
        }
        #endregion

        #region 2D
        // Two Dimensional
        public static T[][] FromJson2D<T>(string json)
        {
            var wrapper = JsonUtility.FromJson<Wrapper2D<T>>(json);
            // Rows are rebuilt in order by consuming Items sequentially through the shared index:
            // ItemsCounts [2,1] with Items [a,b,c] yields [[a,b],[c]], and a zero count gives an
            // empty row.
            var result = new T[wrapper.ItemsCounts.Length][];
            int index = 0;
            for (int i = 0; i < wrapper.ItemsCounts.Length; i++)
            {
                int count = wrapper.ItemsCounts[i];
                var sub = new T[count];
                for (int j = 0; j < count; j++)
                {
                    sub[j] = wrapper.Items[index++];
                }
                result[i] = sub;
            }
            return result;
        }

        public static string ToJson2D<T>(T[][] array)
        {
            var container = new Wrapper2D<T>();
            // The first pass sums the row lengths, so the flat array is allocated once at its
            // exact size; rows of [[1,2],[3]] give counts [2,1] and a total of 3.
            int[] counts = new int[array.Length];
            int totalLength = 0;
            for (int i = 0; i < array.Length; i++)
            {
                int length = array[i].Length;
                counts[i] = length;
                totalLength += length;
            }
            T[] items = new T[totalLength];
            int index = 0;
            // The second pass copies the rows back to back in the same order the counts were
            // recorded, which is the order FromJson2D relies on.
            for (int i = 0; i < array.Length; i++)
            {
                var sub = array[i];
                int limit = sub.Length;
                for (int j = 0; j < limit; j++)
                {
                    items[index++] = sub[j];
                }
            }
            container.ItemsCounts = counts;
            container.Items = items;
            return JsonUtility.ToJson(container);
        }

        // Internal Class
        [Serializable]
        private class Wrapper2D<T>
        {
            public int[] ItemsCounts;
            public T[] Items;
        }
        #endregion
    }
}
