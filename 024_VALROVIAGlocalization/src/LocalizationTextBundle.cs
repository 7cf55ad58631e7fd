/*
 * Text bundle asset whose serialized list can also be filled from code through AddText and queried
 * with ContainsKey.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization
{
	/// <summary>
	/// A list of key - resource tuple.
	/// 
	/// Use this for localization.
	/// </summary>
	[CreateAssetMenu(fileName = "LocalizationTextBundle", menuName = "TalreLin/Glocalization/Create LocalizationTextBundle", order = 2)]
	public class LocalizationTextBundle : LocalizationBundle<string>
	{
		#region Constructors
		#endregion
		
		#region Static methods
		
		#endregion
		
		#region Static properties
		
		#endregion
		
		#region Methods / Functions
		
		public override IEnumerable<ILocalization<string>> Localizations => localizations
			.Select((l) => (ILocalization<string>)l);
		
		
		/// <summary>
		/// Appends without checking ContainsKey, so adding "title" twice leaves two entries with
		/// that key.
		/// </summary>
		public void AddText(string key, string text)
			=> localizations.Add(new LocalizationText(key, text));
		
		/// <summary>
		/// Linear scan using ordinal string equality; Find yields null when nothing matches, which
		/// becomes false.
		/// </summary>
		public bool ContainsKey(string key)
			=> localizations
			.Find(l => l.Key == key) != null;
		
		#endregion
		
		#region Fields / Properties
		[SerializeField] private List<LocalizationText> localizations = new List<LocalizationText>();
		#endregion
	}
}
