/*
 * Installs the Sprite manager bindings by running LocalizationSpriteInstaller against this
 * installer's Container.
 */
using Zenject;
using UnityEngine;

namespace VALROVIA.Glocalization.Plugin
{
	public class LocalizationSpritePluginMonoInstaller : LocalizationPluginMonoInstaller<Sprite>
	{
		public override void InstallBindings()
		{
			Zenject.Installer<LocalizationSpriteInstaller>.Install(Container);
		}
	}
}
