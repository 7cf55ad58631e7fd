// Stand-in for ModestTree.Assert (shipped with Zenject), written for this project from its callers:
// failed checks throw, so a broken installer stops at once with its message.
using System;

namespace ModestTree
{
    public class ZenjectAssertException : Exception
    {
        public ZenjectAssertException(string message) : base(message) { }
    }

    public static partial class Assert
    {
        public static void That(bool condition) => That(condition, "Assert hit!");

        public static void That(bool condition, string message)
        {
            if (!condition) throw new ZenjectAssertException("Assert hit! " + message);
        }

        public static void IsTrue(bool condition) => That(condition);
        public static void IsTrue(bool condition, string message) => That(condition, message);
        public static void IsFalse(bool condition) => That(!condition);
        public static void IsFalse(bool condition, string message) => That(!condition, message);

        public static void IsNotNull(object value) => IsNotNull(value, "Unexpected null value");
        public static void IsNotNull(object value, string message) => That(!IsNullValue(value), message);
        public static void IsNull(object value) => IsNull(value, "Expected null value");
        public static void IsNull(object value, string message) => That(IsNullValue(value), message);

        public static void IsEqual(object left, object right) =>
            That(Equals(left, right), $"Expected '{left}' to be equal to '{right}'");
        public static void IsEqual(object left, object right, string message) => That(Equals(left, right), message);
        public static void IsNotEqual(object left, object right) =>
            That(!Equals(left, right), $"Expected '{left}' to differ from '{right}'");

        public static void IsType<T>(object value) =>
            That(value is T, $"Expected type '{typeof(T).Name}', found '{value?.GetType().Name}'");

        public static void Throws(Action action)
        {
            try { action(); }
            catch (Exception) { return; }
            throw new ZenjectAssertException("Expected an exception");
        }

        // Unity objects compare equal to null once destroyed.
        static bool IsNullValue(object value) => value == null || (value is UnityEngine.Object o && o == null);
    }
}
