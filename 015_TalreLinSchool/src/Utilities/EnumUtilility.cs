/*
 * Parses enum names without throwing: TryParse wraps Enum.Parse and returns default(T) on any
 * failure, and the Parse extension substitutes a caller-supplied default. Matching is
 * case-sensitive, and numeric strings are accepted too.
 */
using System;

namespace TalreLin.School.Utilities
{
    public static class EnumUtilility
    {
        public static bool TryParse<T>(string text, out T enumResult) where T : struct
        {
            var res = true;
            try
            {
                enumResult = (T) Enum.Parse(typeof(T), text);
            }
            catch
            {
                res = false;
                enumResult = default(T);
            }

            return res;
        }

        public static T Parse<T>(this string text, T defaultValue = default(T)) where T : struct
        {
            T value;
            if (!TryParse(text, out value))
                value = defaultValue;
            return value;
        }
    }
}
