/*
 * Registers CardViewManager as a single shared Zenject instance, binding the inspector Settings
 * first unless disabled or already bound elsewhere.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.CardLine.Card.View
{
	public class CardViewManagerInstaller: MonoInstaller
	{

		[SerializeField]
		private CardViewManager.Settings settings;

		[SerializeField]
		private bool installSettings = true;

		public override void InstallBindings()
		{
			if (installSettings && !Container.HasBinding<CardViewManager.Settings>())
			{
				Container.Bind<CardViewManager.Settings>().FromInstance(settings);
			}
			Container.Bind<CardViewManager>().ToSelf().AsSingle();
		}
	}
}
