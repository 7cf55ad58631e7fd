/*
 * Registers the card bundle loaders and localizers with the Zenject container, each as one shared
 * instance. Because several types bind to the same interface, CardManager receives them as
 * injected lists and tries them in turn, so the list order decides which one handles a bundle.
 */
using TalreLin.School.Activities.CardLine.Card.Bundles.Fractions;
using TalreLin.School.Activities.CardLine.Card.Bundles.Localizers;
using TalreLin.School.Activities.CardLine.Card.Bundles.Multiplication;
using TalreLin.School.Activities.CardLine.Card.Bundles.Numbers;
using TalreLin.School.Activities.CardLine.Card.Model;
using Zenject;

namespace TalreLin.School.Activities.CardLine.Card.Bundles  {
	public class CustomCardBundlesInstaller : MonoInstaller
	{
		public override void InstallBindings()
		{
			// Loaders
			Container.Bind<ICardBundleLoader>().To<FractionCardBundleLoader>().AsSingle();
			Container.Bind<ICardBundleLoader>().To<NumberCardBundleLoader>().AsSingle();
			Container.Bind<ICardBundleLoader>().To<MultiplicationCardBundleLoader>().AsSingle();
			// Localizers
			Container.Bind<ICardBundleLocalizer>().To<CardBundleLocalizer>().AsSingle();
			Container.Bind<ICardBundleLocalizer>().To<MoneyCardBundleLocalizer>().AsSingle();
		}
	}
}
