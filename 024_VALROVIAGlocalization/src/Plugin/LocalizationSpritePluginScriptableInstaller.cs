/*
 * Asset-based Zenject installer for sprite localization that passes its container to
 * LocalizationSpriteInstaller.Install, so the sprite bindings live in that one installer.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
	[CreateAssetMenu(menuName = "TalreLin/Glocalization/Create LocalizationSpritePluginScriptableInstaller", fileName = "LocalizationSpritePluginScriptableInstaller", order = 1)]
	public class LocalizationSpritePluginScriptableInstaller : LocalizationPluginScriptableInstaller<Sprite>
	{
		public override void InstallBindings()
		{
			LocalizationSpriteInstaller.Install(Container);
		}
	}
}
