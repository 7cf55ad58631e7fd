/*
 * Provides two reflection-backed hooks that tie a member name and a key to a field or property of
 * a container, so localization code can read and write its value. LocalizedField works on
 * ILocalizable containers and is set up through InitializeHierarchy. That call resolves its own
 * member, then descends into nested localizable objects and enumerables of them, building a dotted
 * path that is used in error messages. LocalizedFieldBase<T> does the same resolution whenever its
 * Container property receives a different object. Both throw InvalidOperationException on get or
 * set until a member has been resolved.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core;

namespace VALROVIA.Glocalization
{
	[ Serializable ]
  public class LocalizedField
  {
    [ SerializeField ]
    private string name;
    [ SerializeField ]
    private string key;

    /// <summary>
    /// This field is not serialized, so after deserialization it stays None until InitializeSelf
    /// resolves a member.
    /// </summary>
    private LocalizedFieldMemberType memberType = LocalizedFieldMemberType.None;

    public LocalizedField(string name)
    {
      this.name = name;
    }

    public LocalizedField(string name, string key)
    {
      this.name = name;
      this.key = key;
    }

    /// <summary>
    /// Resolves the member right away, while the other constructors leave that to
    /// InitializeHierarchy.
    /// </summary>
    public LocalizedField(ILocalizable container, string name, string key)
    {
      this.name = name;
      this.key = key;
      InitializeSelf(container);
    }

    // Properties:

    public ILocalizable Container { get; private set; }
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

    /// <summary>
    /// Needs both a member type other than None and a resolved FieldInfo or PropertyInfo, so
    /// InitializeHierarchy retries resolution until both hold.
    /// </summary>
    public bool IsInitialized { get { return memberType > 0 && (FieldInfo != null || PropertyInfo != null); } }

    public bool IsEnumerable { get; private set; }


    /// <summary>
    /// The lookup goes through TypeUtils, passing the container type's base type as an extra
    /// argument. The field is tried first, and the property only when no field is found. When
    /// neither exists, the member type is reset to None, which makes InitializeHierarchy throw.
    /// </summary>
    private void InitializeSelf(ILocalizable container)
    {
      Container = container;
      var type = container.GetType();
      FieldInfo = TypeUtils.GetField(type, name,
        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, true, type.BaseType);
      if(FieldInfo != null)
      {
        memberType = LocalizedFieldMemberType.Field;

        // Custom means the member's type implements ILocalizable. Only BuiltIn members are tested
        // for being an enumerable of localizables.
        LocalizableMode = GlocalizationUtils.Implements(FieldInfo.FieldType, typeof(ILocalizable)) ?
          LocalizableType.Custom : LocalizableType.BuiltIn;
        IsEnumerable = LocalizableMode == LocalizableType.Custom ?
          false : GlocalizationUtils.IsEnumerableLocalizable(FieldInfo.FieldType);
      }
      else
      {
        PropertyInfo = TypeUtils.GetProperty(type, name,
          BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, true, type.BaseType);
        if(PropertyInfo != null)
        {
          memberType = LocalizedFieldMemberType.Property;

          LocalizableMode = GlocalizationUtils.Implements(PropertyInfo.PropertyType, typeof(ILocalizable)) ?
            LocalizableType.Custom : LocalizableType.BuiltIn;
          IsEnumerable = LocalizableMode == LocalizableType.Custom ?
            false : GlocalizationUtils.IsEnumerableLocalizable(PropertyInfo.PropertyType);
        }
        else
        {
          memberType = LocalizedFieldMemberType.None;
        }
      }
    }

    /// <summary>
    /// Resolves this hook on the given container, then recursively initializes every localized
    /// field below it. The path only feeds error messages. A null or empty path is passed to
    /// children unchanged, so a path is built only when the caller starts one.
    /// </summary>
    public void InitializeHierarchy(ILocalizable container, string path = null)
    {
      if(!IsInitialized)
      {
        InitializeSelf(container);
      }
      // After one resolution attempt, a missing member throws. The message names the path when one
      // was passed, and otherwise names the field and the container.
      if(!IsInitialized)
      {
        if(path != null)
        {
          throw new InvalidOperationException("The field path is invalid: " + path);
        }
        throw new InvalidOperationException("The field with name " + name +
          " cannot be found in Localizable object " + container);
      }
      // Each element of an enumerable member is cast to ILocalizable, and each of its localized
      // fields is initialized with the element as its container.
      if(IsEnumerable)
      {
        // Initialize all elements of the array

        var value = GetValue() as IEnumerable;
        foreach(var element in value)
        {
          var elementAsLocalizable = element as ILocalizable;
          int index = 0;
          foreach(var localizedField in elementAsLocalizable.LocalizedFields)
          {
            // With path "root." on a field named items and a child named text at index 0, the
            // child receives "root.items.text.[0].". The index counts the element's fields and
            // restarts at zero for each element.
            localizedField.InitializeHierarchy(elementAsLocalizable,
              !string.IsNullOrEmpty(path) ? (path + name + "." + localizedField.name + ".[" + index + "].") : path);
            index++;
          }
        }
      }

      // The member's current value becomes the container for its own localized fields. With path
      // "root." on a field named title, a child named label receives "root.title.label".
      if(LocalizableMode == LocalizableType.Custom)
      {
        // Initialize all localization hooks of initialized Localizable object
        var localizable = LocalizableValue;
        foreach(var localizedField in localizable.LocalizedFields)
        {
          localizedField.InitializeHierarchy(localizable,
            !string.IsNullOrEmpty(path) ? (path + name + "." + localizedField.name) : path);
        }
      }
    }

    /// <summary>
    /// Throws for an unresolved member. Otherwise it writes on Container, the object given to
    /// InitializeSelf, through whichever member was resolved.
    /// </summary>
    public void SetValue(object value)
    {
      switch(memberType)
      {
        case LocalizedFieldMemberType.None:
          throw new InvalidOperationException("Impossible to set a value: the field was not properly initialized");
        case LocalizedFieldMemberType.Field:
          FieldInfo.SetValue(Container, value); break;
        case LocalizedFieldMemberType.Property:
          PropertyInfo.SetValue(Container, value); break;
      }
    }

    public object GetValue()
    {
      switch(memberType)
      {
        case LocalizedFieldMemberType.None:
          throw new InvalidOperationException("Impossible to set a value: the field was not properly initialized");
        case LocalizedFieldMemberType.Field:
          return FieldInfo.GetValue(Container);
        case LocalizedFieldMemberType.Property:
          return PropertyInfo.GetValue(Container);
        default:
          return null;
      }
    }

    /// <summary>
    /// Puts the serialized name in front of the default object description, which is the type's
    /// full name.
    /// </summary>
    public override string ToString()
    {
      return name + " " + base.ToString();
    }
  }

  /// <summary>
  /// A temporary workaround for the <see cref="UnityEngine.SerializeField"/> issue with generic types declared at runtime.
  /// </summary>
  /// <typeparam name="T">The type of the component containing localized fields.</typeparam>
  [ Serializable ]
  public class LocalizedFieldBase<T>
  {
    /// <summary>
    /// This field is not serialized and is set only through the Container property, which also
    /// drives member resolution.
    /// </summary>
    private T container;
    [ SerializeField ]
    private string name;
    [ SerializeField ]
    private string key;

    private LocalizedFieldMemberType memberType = LocalizedFieldMemberType.None;

    #region Constructors:

    public LocalizedFieldBase(string name)
    {
      this.name = name;
    }

    public LocalizedFieldBase(string name, string key)
    {
      this.name = name;
      this.key = key;
    }

    #endregion

    // Properties:

    public T Container
    {
      get
      {
        return container;
      }
      // An equal value does nothing, so assigning the same container again skips the reflection
      // lookups and the nested initialization. A different value resolves the field first and the
      // property second with Type.GetField and Type.GetProperty. It then initializes the nested
      // localized fields of enumerable elements or of a Custom value, as LocalizedField does, but
      // builds no path.
      set
      {
        if(!EqualityComparer<T>.Default.Equals(container, value))
        {
          // Make reflective calls only when it's necessary
          container = value;
          var type = container.GetType();
          FieldInfo = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
          if(FieldInfo != null)
          {
            memberType = LocalizedFieldMemberType.Field;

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

          if(IsEnumerable)
          {
            // initialize all elements of the array

            var array = GetValue() as IEnumerable;
            foreach(var element in array)
            {
              var elementAsLocalizable = element as ILocalizable;
              foreach(var localizedField in elementAsLocalizable.LocalizedFields)
              {
                localizedField.InitializeHierarchy(elementAsLocalizable);
              }
            }
          }

          if(LocalizableMode == LocalizableType.Custom)
          {
            // initialize all localization hooks of initialized Localizable object
            var localizable = LocalizableValue;
            foreach(var localizedField in localizable.LocalizedFields)
            {
              localizedField.InitializeHierarchy(localizable);
            }
          }
        }
      }
    }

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

    /// <summary>
    /// Compares the enum's underlying value with zero, and unlike LocalizedField.IsInitialized it
    /// does not also check that FieldInfo or PropertyInfo is set.
    /// </summary>
    public bool IsInitialized { get { return memberType > 0; } }

    public bool IsEnumerable { get; private set; }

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

    /// <summary>
    /// Reads from the current container through the resolved member, and throws
    /// InvalidOperationException until a Container assignment has resolved one.
    /// </summary>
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
