/*
 * ScriptableObject asset holding a serialized list of Font localizations for the generic bundle
 * base.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization
{
	[CreateAssetMenu(fileName = "LocalizationFontBundle", menuName = "TalreLin/Glocalization/Create LocalizationFontBundle", order = 2)]
	public class LocalizationFontBundle : LocalizationBundle<Font>
	{
		#region Constructors
		#endregion
		
		#region Static methods
		
		#endregion
		
		#region Static properties
		
		#endregion
		
		#region Methods / Functions
		#endregion
		
		#region Fields / Properties
		[SerializeField] private List<LocalizationFont> localizations;
		
		/// <summary>
		/// IEnumerable covariance lets the list be returned as it is, without the Select used by
		/// the other bundles, so callers receive the live list object.
		/// </summary>
		public override IEnumerable<ILocalization<Font>> Localizations => localizations;
		#endregion
	}
}
