/*
 * Finds the localization system's plugin, type-manager, bundle and parser types by reflection over
 * the current AppDomain, sorts each list by type name and caches it in a static field on first
 * read. LocalizableTypes is built from LocalizableManagerTypes, so every lookup of a localized
 * type, by Type or by name, depends on the manager scan. GetLocalizableFields collects and
 * memoizes, per type, the names of fields and properties whose type is localizable, and
 * GetLocalizableComponents uses it to filter a GameObject's components. The external-format maps
 * are built once by instantiating every parser. HasCircularDependencies walks a locale's base
 * chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VALROVIA.Core;
using VALROVIA.Glocalization.Plugin;

namespace VALROVIA.Glocalization
{
	public static class GlocalizationUtils
	{
		private static Type[] supportedPluginTypes = null;

		private static Type[] localizableTypes = null;
		private static Type[] localizableManagerTypes = null;
		private static Type[] localizableBundleTypes = null;

		/// <summary>
		/// Per-type memo for GetLocalizableFields; entries are only ever added.
		/// </summary>
		private static Dictionary<Type, string[]> localizableComponentFieldMap = null;

		/// <summary>
		/// True for an array whose element type implements ILocalizable, or a generic IList whose
		/// first type argument does: a List of such a type gives true, while a non-generic
		/// ArrayList gives false.
		/// </summary>
		public static bool IsEnumerableLocalizable(Type type)
		{
			bool isLocalizableList = type.IsArray && type.GetElementType().Implements(typeof(ILocalizable));

			if (!isLocalizableList && type.Implements(typeof(IList)))
			{
				if (type.IsGenericType)
				{
					isLocalizableList = type.GetGenericArguments()[0].Implements(typeof(ILocalizable));
				}
			}

			return isLocalizableList;
		}

		/// <summary>
		/// Compares exactly against GetInterfaces, which includes inherited interfaces but not the
		/// type itself, so an interface never "implements" itself and an open generic interface
		/// never matches a constructed one.
		/// </summary>
		public static bool Implements(this Type type, Type interfaze)
		{
			Type[] interfaces = type.GetInterfaces();
			for (int i = 0, size = interfaces.Length; i < size; i++)
			{
				if (interfaces[i] == interfaze)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Walks the BaseType chain strictly, so a type does not derive from itself and an
		/// interface passed as baseType never matches.
		/// </summary>
		public static bool Derives(this Type type, Type baseType)
		{
			Type candidateBaseType = type.BaseType;
			while (candidateBaseType != null)
			{
				if (candidateBaseType == baseType)
				{
					return true;
				}

				candidateBaseType = candidateBaseType.BaseType;
			}

			return false;
		}

		public static Type[] LocalizablePluginTypes
		{
			get
			{
				// An empty array is not null, so even an empty scan result is cached. Only
				// concrete types that inherit Zenject MonoInstaller are kept; the abstract
				// LocalizationPluginMonoInstaller<T> is dropped by !IsAbstract.
				var types = supportedPluginTypes ??
					ReflectionUtils.GetAllTypesImplementing(AppDomain.CurrentDomain, typeof(ILocalizationPlugin))
					.Where(t => !t.IsAbstract && t.Derives(typeof(Zenject.MonoInstaller))).OrderBy(t => t.Name).ToArray();

				supportedPluginTypes = types;

				return types;
			}
		}

		public static Type[] LocalizableTypes
		{
			get
			{
				// Takes the first generic argument of each manager's direct base class; a manager
				// declared as deriving LocalizationTypeManager<Sprite> yields Sprite. A manager
				// whose direct base is not generic makes the index throw.
				return localizableTypes ??
					(localizableTypes = LocalizableManagerTypes.Select(t => t.BaseType.GetGenericArguments()[0]).OrderBy(t => t.Name).ToArray());
			}
		}

		public static Type[] LocalizableManagerTypes
		{
			get
			{
				var types = localizableManagerTypes ??
					ReflectionUtils.GetAllTypesExtendingGeneric(AppDomain.CurrentDomain, typeof(LocalizationTypeManager<>)).
					OrderBy(t => t.Name).
					ToArray();

				localizableManagerTypes = types;

				return types;
			}
		}

		public static IEnumerable<ILocalizationTypeManager> InstantiateLocalizationTypeManagers()
		{
			// Select is lazy, so every enumeration of the result calls Activator again and
			// produces new instances; each type needs a parameterless constructor.
			return LocalizableManagerTypes.Select(type => Activator.CreateInstance(type) as ILocalizationTypeManager);
		}

		public static Type[] LocalizableBundleTypes
		{
			get
			{
				var types = localizableBundleTypes ??
					ReflectionUtils.GetAllTypesExtendingGeneric(AppDomain.CurrentDomain, typeof(LocalizationBundle<>)).
					OrderBy(t => t.Name).
					ToArray();

				localizableBundleTypes = types;

				return types;
			}
		}

		public static Type[] ExcludedLocalizableComponentTypes { get; } = new Type[] { typeof(Transform), typeof(RectTransform), typeof(Localizer) };
		/// <summary>
		/// Matched exactly and case-sensitively by IsExcludedField, for fields and properties
		/// alike.
		/// </summary>
		public static string[] ExcludedLocalizableFieldAndPropertyNames { get; } = new string[] { "name", "tag", "sortingLayerName" };

		private static Type[] supportedLocalizationBundleParserTypes = null;
		public static Type[] SupportedLocalizationBundleParserTypes
		{
			get
			{
				var types = supportedLocalizationBundleParserTypes ??
					ReflectionUtils.GetAllTypesImplementing(AppDomain.CurrentDomain, typeof(ILocalizationBundleParser)).
					OrderBy(t => t.Name).
					ToArray();

				supportedLocalizationBundleParserTypes = types;

				return types;
			}
		}

		public static IEnumerable<ILocalizationBundleParser> InstantiateLocalizationBundleParsers()
		{
			// As with the managers, each enumeration creates new parser instances.
			return SupportedLocalizationBundleParserTypes.Select(type => Activator.CreateInstance(type) as ILocalizationBundleParser);
		}

		public static string[] GetLocalizableFields(Type type)
		{
			// Throws for a type that is neither a Component nor ILocalizable; every other type
			// passes.
			if (!IsLocalizableHodlerType(type))
			{
				throw new ArgumentException("The given type " + type.Name + " is not of type Component nor ILocalizable");
			}

			localizableComponentFieldMap = localizableComponentFieldMap ?? new Dictionary<Type, string[]>();

			if (!localizableComponentFieldMap.ContainsKey(type))
			{
				// Includes non-public instance fields, but drops any name containing "m_"
				// anywhere, not only as a prefix, as well as excluded names and non-localizable
				// field types.
				string[] fieldNames = type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic).
					Where(f => !IsExcludedField(f.Name) && !f.Name.Contains("m_") && IsLocalizable(f.FieldType)).
					Select(f => f.Name).ToArray();

				// Properties get the same checks except the "m_" filter.
				string[] propertyNames = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic).
					Where(p => !IsExcludedField(p.Name) && IsLocalizable(p.PropertyType)).
					Select(p => p.Name).ToArray();

				// Union removes duplicates, so a field and a property with the same name appear
				// once, with fields listed first.
				localizableComponentFieldMap[type] = fieldNames.Union(propertyNames).ToArray();
			}

			return localizableComponentFieldMap[type];
		}

		public static bool IsLocalizable(Type type)
		{
			// Reading LocalizableTypes here triggers the manager scan on the first call.
			return type.Implements(typeof(ILocalizable)) || LocalizableTypes.Contains(type);
		}

		public static bool IsLocalizableHodlerType(Type type)
		{
			return TypeUtils.Extends(type, typeof(Component)) || type.Implements(typeof(ILocalizable));
		}

		public static bool IsExcludedField(string field)
		{
			return Array.IndexOf(ExcludedLocalizableFieldAndPropertyNames, field) > -1;
		}

		public static bool IsExcludedLocalizableComponentType(Type componentType)
		{
			return Array.IndexOf(ExcludedLocalizableComponentTypes, componentType) > -1;
		}

		public static Type GetLocalizationManagerType(Type localizationType)
		{
			// Returns the first match in name order, or null when no manager handles the type.
			return Array.Find(LocalizableManagerTypes, s => s.BaseType.GetGenericArguments()[0] == localizationType);
		}

		public static Type GetLocalizationBundleType(Type localizationType)
		{
			return Array.Find(LocalizableBundleTypes, s => s.BaseType.GetGenericArguments()[0] == localizationType);
		}

		public static Type GetLocalizationBundleType(string localizationTypeName)
		{
			// An unknown name gives a null type, which matches no bundle, so the result is null.
			return GetLocalizationBundleType(GetLocalizationType(localizationTypeName));
		}

		public static Component[] GetLocalizableComponents(GameObject localizable)
		{
			// Keeps each component whose type has at least one localizable field or property;
			// field lists come from the memo after the first call per type.
			return localizable.GetComponents<Component>().Where(c => GetLocalizableFields(c.GetType()).Length > 0).ToArray();
		}

		public static Type GetLocalizationType(string localizationTypeName)
		{
			// Compares the short Type.Name without namespace; two localized types with the same
			// short name resolve to the first in name order.
			return Array.Find(LocalizableTypes, t => t.Name == localizationTypeName);
		}

		static GlocalizationUtils()
		{
			supportedPluginTypes = null;
			localizableTypes = null;
			localizableManagerTypes = null;
			localizableBundleTypes = null;
			supportedLocalizationBundleParserTypes = null;

			supportedExternalLocalizationBundleFormatMap = null;
			supportedExternalFormatTypeMap = null;
			localizableComponentFieldMap = null;
		}

		private static Dictionary<Type, string[]> supportedExternalLocalizationBundleFormatMap = null;
		public static string[] GetSupportedExternalBundleFormats(Type localizationType)
		{
			// Built once: each parser's ExternalBundleFormat is appended under its
			// LocalizationType in parser-name order, so two parsers for one type give a
			// two-element array, and duplicate formats are kept.
			if (supportedExternalLocalizationBundleFormatMap == null)
			{
				supportedExternalLocalizationBundleFormatMap = new Dictionary<Type, string[]>();
				var supportedLocalizationBundleParserTypes = SupportedLocalizationBundleParserTypes;
				foreach (var parserType in supportedLocalizationBundleParserTypes)
				{
					ILocalizationBundleParser parser = Activator.CreateInstance(parserType) as ILocalizationBundleParser;
					if (!supportedExternalLocalizationBundleFormatMap.ContainsKey(parser.LocalizationType))
					{
						supportedExternalLocalizationBundleFormatMap[parser.LocalizationType] = new string[] { parser.ExternalBundleFormat };
					}
					else
					{
						string[] formats = supportedExternalLocalizationBundleFormatMap[parser.LocalizationType];
						supportedExternalLocalizationBundleFormatMap[parser.LocalizationType] =
							formats.Concat(new string[] { parser.ExternalBundleFormat }).ToArray();
					}
				}
			}

			if (!supportedExternalLocalizationBundleFormatMap.ContainsKey(localizationType))
			{
				// A type with no parser gets a new empty array, not null.
				return new string[] { };
			}

			return supportedExternalLocalizationBundleFormatMap[localizationType];
		}

		private static Dictionary<string, Type> supportedExternalFormatTypeMap = null;
		public static Type GetSupportedExternalBundleType(string externalBundleFormat)
		{
			// When several parsers declare the same format, the first in parser-name order
			// supplies the type and the rest are ignored.
			if (supportedExternalFormatTypeMap == null)
			{
				supportedExternalFormatTypeMap = new Dictionary<string, Type>();
				var supportedLocalizationBundleParserTypes = SupportedLocalizationBundleParserTypes;
				foreach (var parserType in supportedLocalizationBundleParserTypes)
				{
					ILocalizationBundleParser parser = Activator.CreateInstance(parserType) as ILocalizationBundleParser;
					if (!supportedExternalFormatTypeMap.ContainsKey(parser.ExternalBundleFormat))
					{
						supportedExternalFormatTypeMap[parser.ExternalBundleFormat] = parser.ExternalBundleType;
					}
				}
			}

			if (!supportedExternalFormatTypeMap.ContainsKey(externalBundleFormat))
			{
				// Logs an unknown format and returns null.
				Debug.Log("External bundle format '" + externalBundleFormat + "' is not supported");
				return null;
			}

			return supportedExternalFormatTypeMap[externalBundleFormat];
		}

		/// <summary>
		/// True when locale is reachable by following BaseLocale from potentialBaseLocale, so
		/// making potentialBaseLocale the base of locale would close a loop. With A based on B,
		/// checking (B, A) visits A, then B, and returns true; passing the same locale twice
		/// returns true at once.
		/// </summary>
		public static bool HasCircularDependencies(Glocale locale, Glocale potentialBaseLocale)
		{
			Glocale current = potentialBaseLocale;
			while (current)
			{
				if (current == locale)
				{
					return true;
				}

				current = current.BaseLocale;
			}

			return false;
		}
	}
}
