/*
 * Binds the scene's StrategyManager and StrategyCreatorManager instances in the Zenject container,
 * so every [Inject] field of those types receives these same objects.
 */
using UnityEngine;
using Zenject;
using VALROVIA;

namespace VALROVIA.NumberLine.Strategy
{
    public class StrategyInstaller : MonoInstaller
    {
        [SerializeField]
        private StrategyManager strategyManager;

        [SerializeField]
        private StrategyCreatorManager creatorManager;

        public override void InstallBindings()
        {
            Container.BindInstance(strategyManager);
            Container.BindInstance(creatorManager);
        }
    }
}
