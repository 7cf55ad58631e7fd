/*
 * Keeps one repository per locale for resources of type T and resolves keys by walking a locale's
 * BaseLocale chain. Add and Remove copy bundle entries into and out of a locale's repository.
 * OnLocaleSet records the current locale and UI locale and caches the UI locale's repository.
 * Lookups reuse that cached repository when the locale being checked is the UI locale, and use the
 * map otherwise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Framework;
using VALROVIA.Glocalization.Internal;

namespace VALROVIA.Glocalization
{
	public abstract class LocalizationTypeManager<T> : ILocalizationTypeManager<T>
	{
		#region Static methods
		
		#endregion
		
		#region Static properties
		
		#endregion
		
		#region Runtime
		#region Methods / Functions
		/// <summary>
		/// The comparison runs before the fields are updated, so the repository is fetched or
		/// created only when the UI locale changes. ObtainRepository makes an empty one if no
		/// bundle was added for that locale yet.
		/// </summary>
		public virtual void OnLocaleSet(Glocale locale, Glocale localeUI)
		{
			if(this.localeUI != localeUI)
			{
				this.localeRepository = ObtainRepository(localeUI);
			}
			
			this.localeUI = localeUI;
			this.locale = locale;
		}
		
		#endregion
		
		#region Fields / Properties
		
		protected Dictionary<Glocale, LocalizationRepository<T>> localeRepositoryMap = new Dictionary<Glocale, LocalizationRepository<T>>();
		
		public abstract Type LocalizationBundleType { get; }
		public Type LocalizationType => typeof(T);
		
		protected Glocale locale;
		protected Glocale localeUI;
		protected LocalizationRepository<T> localeRepository;
		#endregion
		#endregion
		#region Service
		
		#region Methods / Functions
		public virtual bool ContainsKey(string key)
			=> ContainsKey(key, locale);
		/// <summary>
		/// Stops at the first locale in the chain whose repository has the key, and skips any
		/// locale with no repository. For example, with fr-CA based on fr, a key found only in fr
		/// returns true on the second step.
		/// </summary>
		public virtual bool ContainsKey(string key, Glocale locale)
		{
			var glocale = locale;
			bool contains = false;
			while(!contains && glocale)
			{
				ILocalizationRepository<T> repository = 
					this.localeUI == glocale 
					? this.localeRepository 
					: GetRepository(glocale);
				 
				contains = repository != null && repository.ContainsKey(key);
				glocale = contains ? glocale : glocale.BaseLocale;
			}
			
			return contains;
		}
		
		public virtual T Get(string key)
			=> Get(key, localeUI);
		/// <summary>
		/// Follows the same walk as ContainsKey, keeping the repository where the key was found. A
		/// key absent from the whole chain throws ArgumentException rather than returning a
		/// default.
		/// </summary>
		public virtual T Get(string key, Glocale locale)
		{
			var glocale = locale;
			ILocalizationRepository<T> repository = this.localeRepository;
			bool contains = false;
			while(!contains && glocale)
			{
				repository = 
					this.localeUI == glocale 
					? this.localeRepository 
					: GetRepository(glocale);
				contains = repository != null && repository.ContainsKey(key);
				glocale = contains ? glocale : glocale.BaseLocale;
			}
			
			if(!contains)
			{
				throw new ArgumentException($"The key {key} was not found for locale {locale.name}.");
			}
			
			// repository shoudln't be null here.
			return contains ? repository.Get(key) : default;
		}
		
		public virtual object GetObject(string key)
			=> GetObject(key, localeUI);
		public virtual object GetObject(string key, Glocale locale)
			=> Get(key, locale);
		
		protected LocalizationRepository<T> GetRepository()
			=> GetRepository(localeUI);
		
		/// <summary>
		/// Lookup only: returns null for a locale with no entry and never adds one.
		/// </summary>
		protected LocalizationRepository<T> GetRepository(Glocale locale)
		{
			LocalizationRepository<T> repository = null;
			if(localeRepositoryMap.ContainsKey(locale))
			{
				repository = localeRepositoryMap[locale];
			}
			return repository;
		}
		
		/// <summary>
		/// Unlike GetRepository, this creates and stores an empty repository for an unknown locale,
		/// so the result is never null.
		/// </summary>
		protected LocalizationRepository<T> ObtainRepository(Glocale locale)
		{
			LocalizationRepository<T> repository = null;
			if(localeRepositoryMap.ContainsKey(locale))
			{
				repository = localeRepositoryMap[locale];
			}
			else
			{
				repository = new LocalizationRepository<T>();
				localeRepositoryMap[locale] = repository;
			}
			return repository;
		}
		
		public virtual void Add(ILocalizationBundle<T> bundle, Glocale locale)
		{
			var repository = ObtainRepository(locale);
			
			foreach(ILocalization<T> localization in (IEnumerable<ILocalization<T>>)bundle)
			{
				repository.Add(localization);
			}
		}
		
		/// <summary>
		/// Removal needs an existing repository and throws instead of creating one.
		/// </summary>
		public virtual void Remove(ILocalizationBundle<T> bundle, Glocale locale)
		{
			var repository = GetRepository(locale);
			if(repository == null)
			{
				throw new ArgumentException($"Impossible to remove Localization Bundle {bundle.name}: no repository found for {(string)locale} locale");
			}
			
			foreach(ILocalization<T> localization in (IEnumerable<ILocalization<T>>)bundle)
			{
				repository.Remove(localization);
			}
		}
		
		/// <summary>
		/// Returns the keys of the first repository found in the chain, even an empty one; keys
		/// held only by base locales are not merged in.
		/// </summary>
		public IEnumerable<string> GetKeys(Glocale locale)
		{
			var glocale = locale;
			ILocalizationRepository<T> repository = null;
			// repository starts as null, so the loop always walks the chain from the locale
			// that is passed.
			while(glocale && repository == null)
			{
				repository = 
					this.localeUI == glocale 
					? this.localeRepository 
					: GetRepository(glocale);
				
				glocale = glocale.BaseLocale;
			}
			
			if(repository == null)
			{
				throw new ArgumentException(ToString()
				+ $"Impossible to get keys: no repository found for {(string)locale} locale");
			}

			return repository.Keys;
		}
		#endregion
		
		#endregion
	}
}
