// Stand-in for the ModestTree extension helpers shipped with Zenject (TypeExtensions, LinqExtensions),
// written for this project from its callers and from what the container itself needs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ModestTree
{
    public static partial class TypeExtensions
    {
        public static bool DerivesFrom<T>(this Type type) => DerivesFrom(type, typeof(T));
        public static bool DerivesFrom(this Type type, Type parent) => type != parent && parent.IsAssignableFrom(type);
        public static bool DerivesFromOrEqual<T>(this Type type) => typeof(T).IsAssignableFrom(type);
        public static bool DerivesFromOrEqual(this Type type, Type parent) => parent.IsAssignableFrom(type);

        public static string PrettyName(this Type type)
        {
            if (!type.IsGenericType) return type.Name;
            var name = type.Name.Substring(0, type.Name.IndexOf('`'));
            return name + "<" + string.Join(", ", type.GetGenericArguments().Select(PrettyName)) + ">";
        }
    }

    public static partial class LinqExtensions
    {
        public static string Join(this IEnumerable<string> values, string separator) => string.Join(separator, values);
        public static bool IsEmpty<T>(this IEnumerable<T> values) => !values.Any();
        public static bool HasMoreThan<T>(this IEnumerable<T> values, int count) => values.Skip(count).Any();
        public static IEnumerable<T> Yield<T>(this T item) { yield return item; }
    }
}
