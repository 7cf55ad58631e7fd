/*
 * Asset-based Font plugin, created from Unity's Create menu, that installs the same manager
 * bindings as the mono variant through LocalizationFontInstaller.
 */
using Zenject;
using UnityEngine;

namespace VALROVIA.Glocalization.Plugin
{
	[CreateAssetMenu(menuName = "TalreLin/Glocalization/Create LocalizationFontPluginScriptableInstaller", fileName = nameof(LocalizationFontPluginScriptableInstaller), order = 1)]
	public class LocalizationFontPluginScriptableInstaller : LocalizationPluginScriptableInstaller<Font>
	{
		public override void InstallBindings()
		{
			Zenject.Installer<LocalizationFontInstaller>.Install(Container);
		}
	}
}
