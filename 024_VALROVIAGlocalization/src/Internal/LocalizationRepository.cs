/*
 * Stores the localizations of one resource type T under unique keys, with a dictionary for lookups
 * and two lists that keep insertion order for generic and non-generic enumeration. Add and Remove
 * change all three together so they stay in step. Add throws on a duplicate key through
 * Dictionary.Add, while lookups of a missing key return default or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace VALROVIA.Glocalization.Internal
{
	public class LocalizationRepository<T> : ILocalizationRepository<T>
	{
		private readonly Dictionary<string, ILocalization<T>> localizationMap = new Dictionary<string, ILocalization<T>>();
		private readonly List<ILocalization<T>> localizationTypeList = new List<ILocalization<T>>();
		private readonly List<ILocalization> localizationList = new List<ILocalization>();

		public IEnumerable<string> Keys => localizationMap.Keys;

		public Type GetLocalizationType()
		{
			return typeof(T);
		}

		public virtual T Get(string key)
		{
			// Missing keys yield default(T), which is null for reference resources.
			T value = default(T);
			if (localizationMap.ContainsKey(key))
			{
				value = localizationMap[key].Resource;
			}

			return value;
		}

		public virtual ILocalization GetLocalizationNonGeneric(string key)
		{
			ILocalization value = null;
			if (localizationMap.ContainsKey(key))
			{
				value = localizationMap[key];
			}

			return value;
		}

		public virtual ILocalization<T> GetLocalization(string key)
		{
			ILocalization<T> value = null;
			if (localizationMap.ContainsKey(key))
			{
				value = localizationMap[key];
			}

			return value;
		}

		public void Add(ILocalization localization)
		{
			// Throws InvalidCastException when the localization is not an ILocalization<T>.
			this.Add((ILocalization<T>)localization);
		}

		public void Add(ILocalization<T> localization)
		{
			localizationMap.Add(localization.Key, localization);
			localizationTypeList.Add(localization);
			localizationList.Add(localization);
		}

		public bool ContainsKey(string key)
		{
			return localizationMap.ContainsKey(key);
		}

		public void Remove(string key)
		{
			if (ContainsKey(key))
			{
				ILocalization<T> localization = localizationMap[key];

				localizationMap.Remove(key);
				localizationTypeList.Remove(localization);
				localizationList.Remove(localization);
			}
		}

		public void Remove(ILocalization localization)
		{
			this.Remove((ILocalization<T>)localization);
		}

		/// <summary>
		/// Removes whatever is stored under the argument's key, even if the argument is a different
		/// object with that key.
		/// </summary>
		public void Remove(ILocalization<T> localization)
		{
			if (ContainsKey(localization.Key))
			{
				ILocalization<T> storedLocalization = localizationMap[localization.Key];

				localizationMap.Remove(localization.Key);
				localizationTypeList.Remove(storedLocalization);
				localizationList.Remove(storedLocalization);
			}
		}

		public IEnumerator<ILocalization<T>> GetEnumerator()
		{
			return ((IEnumerable<ILocalization<T>>)localizationTypeList).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable)localizationTypeList).GetEnumerator();
		}

		IEnumerator<ILocalization> IEnumerable<ILocalization>.GetEnumerator()
		{
			return ((IEnumerable<ILocalization>)localizationList).GetEnumerator();
		}
	}
}
