/*
 * Asset-based AudioClip plugin, created from Unity's Create menu, that installs the same manager
 * bindings as the mono variant through LocalizationAudioClipInstaller.
 */
using Zenject;
using UnityEngine;

namespace VALROVIA.Glocalization.Plugin
{
	[CreateAssetMenu(menuName = "TalreLin/Glocalization/Create LocalizationAudioPluginScriptableInstaller", fileName = nameof(LocalizationAudioPluginScriptableInstaller), order = 1)]
	public class LocalizationAudioPluginScriptableInstaller : LocalizationPluginScriptableInstaller<AudioClip>
	{
		public override void InstallBindings()
		{
			Zenject.Installer<LocalizationAudioClipInstaller>.Install(Container);
		}
	}
}
