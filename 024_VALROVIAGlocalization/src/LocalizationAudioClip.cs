/*
 * Serializable key and AudioClip pair; the constructor sets the base class's protected key and
 * this class's private clip, both of which Unity serializes.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization
{
	[System.Serializable]
	public class LocalizationAudioClip : Localization<AudioClip>
	{
		#region Constructors
		// Initializes the LocalizationAudioClip.
		public LocalizationAudioClip(string key, AudioClip resource)
		{
			this.key = key;
			this.resource = resource;
		}
		#endregion
		
		#region Static methods
		
		#endregion
		
		#region Static properties
		
		#endregion
		
		#region Methods / Functions
		
		#endregion
		
		#region Fields / Properties
		[SerializeField]
		private AudioClip resource;

		public override AudioClip Resource => resource;
		#endregion
	}
}
