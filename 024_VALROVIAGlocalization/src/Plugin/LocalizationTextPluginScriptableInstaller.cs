/*
 * Asset-based counterpart of the mono installer: the asset menu creates a ScriptableObject that
 * installs the text bindings through LocalizationTextInstaller.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
	[CreateAssetMenu(menuName = "TalreLin/Glocalization/Create LocalizationTextPluginScriptableInstaller", fileName = "LocalizationTextPluginScriptableInstaller", order = 1)]
	public class LocalizationTextPluginScriptableInstaller : LocalizationPluginScriptableInstaller<string>
	{
		public override void InstallBindings()
		{
			LocalizationTextInstaller.Install(Container);
		}
	}
}
