/*
 * Binds LocalizationFontManager as one shared instance under every interface it implements.
 */
using Zenject;
using UnityEngine;

namespace VALROVIA.Glocalization.Plugin
{
	public class LocalizationFontInstaller : Installer<LocalizationFontInstaller>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesTo<LocalizationFontManager>().AsSingle();
		}
	}
}
