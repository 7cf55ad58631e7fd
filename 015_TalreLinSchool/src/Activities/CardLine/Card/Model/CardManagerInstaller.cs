/*
 * Registers CardManager in the Zenject container as one shared instance.
 */
using Zenject;

namespace TalreLin.School.Activities.CardLine.Card.Model {
	public class CardManagerInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			Container.Bind<CardManager>().ToSelf().AsSingle();
		}
	}
}
