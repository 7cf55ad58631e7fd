/*
 * Binds LocalizationAudioClipManager as one shared instance under every interface it implements.
 */
using Zenject;
using UnityEngine;

namespace VALROVIA.Glocalization.Plugin
{
	public class LocalizationAudioClipInstaller : Installer<LocalizationAudioClipInstaller>
	{
		public override void InstallBindings()
		{
			Container.BindInterfacesTo<LocalizationAudioClipManager>().AsSingle();
		}
	}
}
