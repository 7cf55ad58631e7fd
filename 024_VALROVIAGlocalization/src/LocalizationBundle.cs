/*
 * The non-generic ScriptableObject base lets any bundle asset be held as one type. The generic
 * subclass exposes its typed Localizations and enumerates them three ways.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization
{
	public class LocalizationBundle : ScriptableObject
	{
		#region Static methods
		
		#endregion
		
		#region Static properties
		
		#endregion
		
		#region Methods / Functions
		
		#endregion
		
		#region Fields / Properties
		
		#endregion
	}
	
	public abstract class LocalizationBundle<T> : LocalizationBundle, ILocalizationBundle<T>
	{
		#region Static methods
		
		#endregion
		
		#region Static properties
		
		#endregion
		
		#region Methods / Functions
		
		#endregion
		
		#region Fields / Properties
		
		public abstract IEnumerable<ILocalization<T>> Localizations {get;}
		
		public Type LocalizationType => typeof(T);

		/// <summary>
		/// The public enumerator casts each item to the non-generic ILocalization, while the
		/// explicit typed and non-generic interface enumerators below pass items through uncast.
		/// All three re-read Localizations on every call.
		/// </summary>
		public IEnumerator<ILocalization> GetEnumerator()
			=> Localizations.Cast<ILocalization>().GetEnumerator();

		IEnumerator<ILocalization<T>> IEnumerable<ILocalization<T>>.GetEnumerator()
			=> Localizations.GetEnumerator();

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			=> Localizations.GetEnumerator();
		#endregion
	}
}
