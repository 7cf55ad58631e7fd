using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// Reads and writes the attributes of a configuration by name: its public properties (or fields).
/// </summary>
public static class IConfigExtension
{
    const BindingFlags FLAGS = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

    /// <summary>The values of the named attributes, in the order of the names.</summary>
    public static List<object> GetAttributes(this IConfig _conf, string[] _names)
    {
        List<object> values = new List<object>();
        foreach (string name in _names)
        {
            PropertyInfo prop = _conf.GetType().GetProperty(name, FLAGS);
            FieldInfo field = prop == null ? _conf.GetType().GetField(name, FLAGS) : null;
            if (prop == null && field == null)
                throw new MissingMemberException(_conf.GetType().Name, name);
            values.Add(prop != null ? prop.GetValue(_conf) : field.GetValue(_conf));
        }
        return values;
    }

    /// <summary>
    /// Sets each named attribute; text values (as read from a CSV) are converted to the attribute's type,
    /// enums by member name, numbers in the invariant culture.
    /// </summary>
    public static void SetAttributes_LL(this IConfig _conf, KeyValuePair<string, object>[] _attributes)
    {
        foreach (KeyValuePair<string, object> attribute in _attributes)
        {
            PropertyInfo prop = _conf.GetType().GetProperty(attribute.Key, FLAGS);
            FieldInfo field = prop == null ? _conf.GetType().GetField(attribute.Key, FLAGS) : null;
            if (prop == null && field == null)
                throw new MissingMemberException(_conf.GetType().Name, attribute.Key);
            Type type = prop != null ? prop.PropertyType : field.FieldType;
            object value = ConvertValue_LL(attribute.Value, type);
            if (prop != null)
                prop.SetValue(_conf, value);
            else
                field.SetValue(_conf, value);
        }
    }

    static object ConvertValue_LL(object _value, Type _type)
    {
        if (_value == null || _type.IsInstanceOfType(_value))
            return _value;
        if (_type.IsEnum)
            return Enum.Parse(_type, _value.ToString().Trim(), true);
        return Convert.ChangeType(_value is string s ? s.Trim() : _value, _type, CultureInfo.InvariantCulture);
    }
}
