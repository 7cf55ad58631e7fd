/*
 * Serializable base that pairs a serialized key with a typed resource; subclasses supply Resource,
 * and Type reports T.
 */
using System;
using UnityEngine;

namespace VALROVIA.Glocalization
{
	[Serializable]
	public abstract class Localization<T> : ILocalization<T>
	{
		#region Static methods
		
		#endregion
		
		#region Static properties
		
		#endregion
		
		#region Methods / Functions
		
		#endregion
		
		#region Fields / Properties
        
		[SerializeField] protected string key;
        
		public abstract T Resource {get;}
        
		/// <summary>
		/// The non-generic ILocalization view returns the same Resource, typed as object.
		/// </summary>
		object ILocalization.Resource => Resource;
        
		public virtual string Key => key;
        
		public virtual Type Type => typeof(T);
		#endregion
	}
}
