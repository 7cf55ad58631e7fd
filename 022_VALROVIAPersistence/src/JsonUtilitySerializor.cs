/*
 * Wraps Unity's JsonUtility as an ISerializor<string>. It also offers two static checks that
 * classify a Type as storable by value or by reference.
 */
using System;
using UnityEngine;

namespace VALROVIA.Persistence
{
    public class JsonUtilitySerializor : ISerializor<string>
    {
        public U Deserialize<U>(string _json)
        {
            return JsonUtility.FromJson<U>(_json);
        }

        public string Serialize(object _obj)
        {
            return JsonUtility.ToJson(_obj);
        }

        public static bool CanBeSerializedAsValue(Type type)
        {
            // Strings and primitives return false and enums true; every other type ends up
            // returning true.
            if (typeof(string) == type)
                return false;
            if (type.IsPrimitive)
                return false;
            // Enums are just integers
            if (type.IsEnum)
                return true;
            if (type.IsValueType && !IsStruct(type))
                return false;
            return true;
        }

        public static bool CanBeSerializedAsReference(Type type)
        {
            // Among generic types only open definitions pass: List<> gives true and List<int>
            // gives false.
            if (type.IsGenericType)
            {
                if (!type.IsGenericTypeDefinition)
                    return false;
                return true;
            }
            if (typeof(string) == type)
                return false;
            if (type.IsPrimitive)
                return false;
            if (type.IsEnum)
                return true;
            if (type.IsValueType && !IsStruct(type))
                return false;
            return true;
        }

        private static bool IsStruct(Type source)
        {
            // True for struct types such as DateTime or a user struct, false for int and for
            // enums.
            return source.IsValueType && !source.IsPrimitive && !source.IsEnum;
        }
    }
}
