/*
 * Binds one AccessibilityManager into the Zenject container, built from the scene manager and the
 * Settings flags.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.Accessibility
{
	public class AccessibilityInstaller : MonoInstaller
	{
		[Serializable]
		public class Settings
		{
			public bool useStub;
			public bool isEnabled;
			public bool isReaderEnabled;
			public bool isTouchBlockerEnabled;
			public bool saveEnabledState;
		}

		[InjectOptional][SerializeField] Settings settings;

		[SerializeField] UAP_AccessibilityManager manager;

		public override void InstallBindings()
		{
			// Building it here means the constructor's static setup runs during binding.
			Container.BindInstance(new AccessibilityManager(manager, settings.useStub, settings.isEnabled, settings.isReaderEnabled, settings.isTouchBlockerEnabled, settings.saveEnabledState));
		}
	}
}
