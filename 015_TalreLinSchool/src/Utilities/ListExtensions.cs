/*
 * Shuffles a list in place with Fisher–Yates, swapping each slot from the end with a random index
 * at or below it; lists with fewer than two items stay unchanged.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.School.Utilities
{
    public static class ListExtensions
    {
        public static void Shuffle<T>(this IList<T> list)
        {
            Random rnd = new Random();
            int n = list.Count;
            while (n > 1)
            {
                n--;
                int k = rnd.Next(n + 1);
                var value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }
    }
}
