using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Core
{
	/// <summary>
	/// An asset that lists other assets; enumerating it yields them in order.
	/// </summary>
	public class AssetCollection<T> : ScriptableObject, IEnumerable<T> where T : Object
	{
		[SerializeField] private List<T> assets = new List<T>();

		public IEnumerator<T> GetEnumerator() => assets.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
