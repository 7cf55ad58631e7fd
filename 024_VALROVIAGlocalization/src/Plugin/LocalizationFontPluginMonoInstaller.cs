/*
 * Installs the Font manager bindings by running LocalizationFontInstaller against this installer's
 * Container.
 */
using Zenject;
using UnityEngine;

namespace VALROVIA.Glocalization.Plugin
{
	public class LocalizationFontPluginMonoInstaller : LocalizationPluginMonoInstaller<Font>
	{
		public override void InstallBindings()
		{
			Zenject.Installer<LocalizationFontInstaller>.Install(Container);
		}
	}
}
