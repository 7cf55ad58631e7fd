/*
 * Binds LocalizationSpriteManager as one shared instance under every interface it implements.
 */
using Zenject;
using UnityEngine;

namespace VALROVIA.Glocalization.Plugin
{
	public class LocalizationSpriteInstaller : Installer<LocalizationSpriteInstaller>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesTo<LocalizationSpriteManager>().AsSingle();
		}
	}
}
