// Tests of 015 pieces joined or mended by bind015: the lab screen's common sandbox list that the shipped product reads,
// and the collider stripping that valuables get when a container adopts them.
using TalreLin.School.Core.Activities.Sandbox;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Products;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using Zenject;

namespace School.Tests
{
    public class Bind015Tests : EngineTest
    {
        public Bind015Tests() : base(RepoPath("015_TalreLinSchool/Resources")) { }

        [Fact]
        public void TheShippedProductsLabScreenListsNoSandboxesWithoutAListOfItsOwn()
        {
            var container = new DiContainer();
            container.BindInstance(Resources.Load<Product>("School/Product"));
            ProductInstaller.Install(container);
            Assert.Empty(SandboxUtility.GetLabScreenSandboxActivityInfos(container.Resolve<IProductResourceLoader>()));
        }

        [Fact]
        public void AContainerStripsTheCollidersOfTheValuableItAdoptsDownToItsChildren()
        {
            var container = new GameObject("Container").AddComponent<ValuableContainer>();
            var coin = new GameObject("Coin", typeof(BoxCollider)).AddComponent<ValuableBase>();
            new GameObject("Face", typeof(BoxCollider)).transform.SetParent(coin.transform);
            container.SetValuable(coin);
            Player.Frame();
            Assert.Empty(coin.GetComponentsInChildren<BoxCollider>(true));
        }
    }
}
