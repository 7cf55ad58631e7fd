/*
 * ScriptableObject asset holding a serialized list of AudioClip localizations and exposing it to
 * the generic bundle base as an interface sequence.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization
{
	[CreateAssetMenu(fileName = "LocalizationAudioClipBundle", menuName = "TalreLin/Glocalization/Create LocalizationAudioClipBundle", order = 2)]
	public class LocalizationAudioClipBundle : LocalizationBundle<AudioClip>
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
		[SerializeField] private List<LocalizationAudioClip> localizations;
		
		/// <summary>
		/// The Select upcast runs lazily, so each enumeration reads the list as it stands at that
		/// moment.
		/// </summary>
		public override IEnumerable<ILocalization<AudioClip>> Localizations => localizations
			.Select((l) => (ILocalization<AudioClip>)l);
		#endregion
	}
}
