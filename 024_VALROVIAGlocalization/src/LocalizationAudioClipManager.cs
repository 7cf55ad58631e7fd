/*
 * Type manager for AudioClip entries that names LocalizationAudioClipBundle as the bundle type it
 * handles.
 */
using System;
using Zenject;

namespace VALROVIA.Glocalization
{
	public class LocalizationAudioClipManager : LocalizationTypeManager<UnityEngine.AudioClip>
	{
		public override Type LocalizationBundleType => typeof(LocalizationAudioClipBundle);
	}
}
