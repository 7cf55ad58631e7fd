/*
 * Binds LocalizationTextManager and LocalizationTextBundleDotPropertiesParser to all their
 * interfaces, each as one shared instance per container.
 */
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
	public class LocalizationTextInstaller : Installer<LocalizationTextInstaller>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesTo<LocalizationTextManager>().AsSingle();
			Container.BindInterfacesTo<LocalizationTextBundleDotPropertiesParser>().AsSingle();
		}
	}
}
