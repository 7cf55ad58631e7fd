/*
 * ScriptableObject asset holding a serialized list of Sprite localizations and exposing it to the
 * generic bundle base as an interface sequence.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization
{
	[CreateAssetMenu(fileName = "LocalizationSpriteBundle", menuName = "TalreLin/Glocalization/Create LocalizationSpriteBundle", order = 2)]
	public class LocalizationSpriteBundle : LocalizationBundle<Sprite>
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
		[SerializeField] private List<LocalizationSprite> localizations;
		
		/// <summary>
		/// The cast inside Select is a plain upcast, and it runs lazily on each enumeration.
		/// </summary>
		public override IEnumerable<ILocalization<Sprite>> Localizations => localizations
			.Select((l) => (ILocalization<Sprite>)l);
		#endregion
	}
}
