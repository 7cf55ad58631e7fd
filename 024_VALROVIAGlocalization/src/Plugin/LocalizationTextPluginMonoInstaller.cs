/*
 * MonoInstaller-based variant that installs the text bindings by delegating to
 * LocalizationTextInstaller.
 */
using Zenject;

namespace VALROVIA.Glocalization.Plugin
{
	public class LocalizationTextPluginMonoInstaller : LocalizationPluginMonoInstaller<string>
	{
		public override void InstallBindings()
		{
			LocalizationTextInstaller.Install(Container);
		}
	}
}
