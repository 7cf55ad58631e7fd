using System;
using System.Linq;
using System.Reflection;

namespace VALROVIA.Core
{
    /// <summary>
    /// Type scans over every assembly loaded in a domain.
    /// </summary>
    public static class ReflectionUtils
    {
        public static Type[] GetAllTypesImplementing(AppDomain domain, Type interfaceType)
        {
            return GetAllTypes(domain).Where(t => t.IsClass && interfaceType.IsAssignableFrom(t)).ToArray();
        }

        public static Type[] GetAllTypesExtending(AppDomain domain, Type baseType)
        {
            return GetAllTypes(domain).Where(t => t.IsSubclassOf(baseType)).ToArray();
        }

        /// <summary>
        /// Types whose base class chain holds a construction of the open generic type, e.g.
        /// LocalizationTextManager for LocalizationTypeManager&lt;&gt;.
        /// </summary>
        public static Type[] GetAllTypesExtendingGeneric(AppDomain domain, Type genericType)
        {
            return GetAllTypes(domain).Where(t => ExtendsGeneric(t, genericType)).ToArray();
        }

        private static bool ExtendsGeneric(Type type, Type genericType)
        {
            for (Type t = type.BaseType; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == genericType)
                {
                    return true;
                }
            }

            return false;
        }

        private static Type[] GetAllTypes(AppDomain domain)
        {
            return domain.GetAssemblies().SelectMany(GetTypes).ToArray();
        }

        private static Type[] GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
