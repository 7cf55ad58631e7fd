/*
 * Installs the AudioClip manager bindings by running LocalizationAudioClipInstaller against this
 * installer's Container.
 */
using Zenject;
using UnityEngine;

namespace VALROVIA.Glocalization.Plugin
{
	public class LocalizationAudioPluginMonoInstaller : LocalizationPluginMonoInstaller<AudioClip>
	{
		public override void InstallBindings()
		{
			Zenject.Installer<LocalizationAudioClipInstaller>.Install(Container);
		}
	}
}
