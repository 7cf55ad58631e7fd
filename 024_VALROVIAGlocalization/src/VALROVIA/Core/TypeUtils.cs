using System;
using System.Reflection;

namespace VALROVIA.Core
{
    /// <summary>
    /// Member lookups that can walk up the base classes, where Type.GetField alone misses the
    /// private members declared by a base class.
    /// </summary>
    public static class TypeUtils
    {
        /// <summary>
        /// Looks in type first; when inherit is set, goes on up the base classes until lastType
        /// has been searched (or to the root when lastType is null).
        /// </summary>
        public static FieldInfo GetField(Type type, string name, BindingFlags flags, bool inherit, Type lastType)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, flags);
                if (field != null || !inherit || t == lastType)
                {
                    return field;
                }
            }

            return null;
        }

        /// <summary>
        /// Same walk as <see cref="GetField"/>, for properties.
        /// </summary>
        public static PropertyInfo GetProperty(Type type, string name, BindingFlags flags, bool inherit, Type lastType)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, flags);
                if (property != null || !inherit || t == lastType)
                {
                    return property;
                }
            }

            return null;
        }

        /// <summary>
        /// True when type is baseType or derives from it.
        /// </summary>
        public static bool Extends(Type type, Type baseType)
        {
            return type == baseType || type.IsSubclassOf(baseType);
        }
    }
}
