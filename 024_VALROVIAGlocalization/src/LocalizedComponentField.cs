/*
 * Binds a serialized component and a member name to the matching field or property through
 * reflection, so a localized value can be read or written. Initialize must run before GetValue or
 * SetValue. It records whether the member holds a custom localizable object or a built-in value,
 * and for a custom object or an enumerable of them it initializes every nested localized field.
 * Until Initialize finds a member, reading or writing throws InvalidOperationException.
 */
using System;
using System.Reflection;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using VALROVIA.Core;

namespace VALROVIA.Glocalization
{
  [ Serializable ]
  public class LocalizedComponentField
  {
    /// <summary>
    /// The FormerlySerializedAs attributes let data saved under the names obj and component load
    /// into this field.
    /// </summary>
    [ SerializeField ]
    #pragma warning disable 0612 // Disable deprecation warnings on the next two lines.
    [ FormerlySerializedAs( "obj" ), FormerlySerializedAs( "component" ) ]
    #pragma warning restore 0612
    private Component container;
    [ SerializeField ]
    public string name;
    [ SerializeField ]
    private string key;

    /// <summary>
    /// This field is not serialized, so it is None again after every deserialization and Initialize
    /// has to run again.
    /// </summary>
    private LocalizedFieldMemberType memberType = LocalizedFieldMemberType.None;

    public LocalizedComponentField(Component component, string name)
    {
      this.container = component;
      this.name = name;
    }

    public LocalizedComponentField(Component component, string name, string key)
    {
      this.container = component;
      this.name = name;
      this.key = key;
    }

    // Properties:

    public Component Container { get { return container; } }
    public string Name { get { return name; } }
    public string Key { get { return key; } }

    /// <summary>
    /// Type of the field
    /// </summary>
    public Type FieldType
    {
      get
      {
        switch(memberType)
        {
          case LocalizedFieldMemberType.None:
            return null;
          case LocalizedFieldMemberType.Field:
            return FieldInfo.FieldType;
          case LocalizedFieldMemberType.Property:
            return PropertyInfo.PropertyType;
          default:
            return null;
        }
      }
    }


    /// <summary>
    /// Reference to reflection field bound to this localization hook
    /// </summary>
    public FieldInfo FieldInfo { get; private set; }

    /// <summary>
    /// Reference to reflection property bound to this localization hook
    /// </summary>
    public PropertyInfo PropertyInfo { get; private set; }

    /// <summary>
    /// Whether this localization hook is a reference to a localizable object
    /// </summary>
    public LocalizableType LocalizableMode { get; private set; }

    /// <summary>
    /// The value of the underlying field if it has ILocalizable type or null otherwise
    /// </summary>
    public ILocalizable LocalizableValue
    {
      get
      {
        return GetValue() as ILocalizable;
      }
    }

    public bool IsEnumerable { get; private set; }

    /// <summary>
    /// Compares the enum's underlying value with zero, so it turns true once Initialize has
    /// resolved a field or a property.
    /// </summary>
    public bool Initialized { get { return memberType > 0; } }

    /// <summary>
    /// The field lookup runs before the property lookup, so when a field and a property share a
    /// name, the field is used. A null container, or a name that matches neither, leaves the member
    /// type at None.
    /// </summary>
    public void Initialize()
    {
      if(container != null)
      {
        var type = container.GetType();
        FieldInfo = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if(FieldInfo != null)
        {
          memberType = LocalizedFieldMemberType.Field;

          // A type that implements ILocalizable counts as Custom and anything else as BuiltIn.
          // Only BuiltIn members are tested for being an enumerable of localizables.
          LocalizableMode = GlocalizationUtils.Implements(FieldInfo.FieldType, typeof(ILocalizable)) ?
            LocalizableType.Custom : LocalizableType.BuiltIn;
          IsEnumerable = LocalizableMode == LocalizableType.Custom ?
            false : GlocalizationUtils.IsEnumerableLocalizable(FieldInfo.FieldType);
        }
        else
        {
          PropertyInfo = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
          if(PropertyInfo != null)
          {
            memberType = LocalizedFieldMemberType.Property;

            LocalizableMode = GlocalizationUtils.Implements(PropertyInfo.PropertyType, typeof(ILocalizable)) ?
              LocalizableType.Custom : LocalizableType.BuiltIn;
            IsEnumerable = LocalizableMode == LocalizableType.Custom ?
              false : GlocalizationUtils.IsEnumerableLocalizable(PropertyInfo.PropertyType);
          }
        }
      }

      if(IsEnumerable)
      {
        // Initialize all elements of the array

        var value = GetValue() as IEnumerable;
        // Each element is cast to ILocalizable, and each of its localized fields is initialized
        // with that element as its container.
        foreach(var element in value)
        {
          var elementAsLocalizable = element as ILocalizable;
          int index = 0;
          foreach(var localizedField in elementAsLocalizable.LocalizedFields)
          {
            localizedField.InitializeHierarchy(elementAsLocalizable);
            index++;
          }
        }
      }

      // The current value is read, and its own localized fields are initialized recursively with
      // it as container, so nested objects are resolved in this one call.
      if(LocalizableMode == LocalizableType.Custom)
      {
        // Initialize all localization hooks of initialized Localizable object
        var localizable = LocalizableValue;
        foreach(var localizedField in localizable.LocalizedFields)
        {
          localizedField.InitializeHierarchy(localizable);
        }
      }
    }

    /// <summary>
    /// Writes through the resolved FieldInfo or PropertyInfo on the container. Reflection throws
    /// ArgumentException when the value does not fit the member's type.
    /// </summary>
    public void SetValue(object value)
    {
      switch(memberType)
      {
        case LocalizedFieldMemberType.None:
          throw new InvalidOperationException("Impossible to set a value: the field was not properly initialized");
        case LocalizedFieldMemberType.Field:
          FieldInfo.SetValue(container, value); break;
        case LocalizedFieldMemberType.Property:
          PropertyInfo.SetValue(container, value); break;
      }
    }

    public object GetValue()
    {
      switch(memberType)
      {
        case LocalizedFieldMemberType.None:
          throw new InvalidOperationException("Impossible to set a value: the field was not properly initialized");
        case LocalizedFieldMemberType.Field:
          return FieldInfo.GetValue(container);
        case LocalizedFieldMemberType.Property:
          return PropertyInfo.GetValue(container);
        default:
          return null;
      }
    }
  }
}
