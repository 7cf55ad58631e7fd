/*
 * Zenject scriptable installer for exploration mode. It binds one ExplorationMode instance whose
 * Enabled comes from the asset settings. It then binds the claim controller interfaces to either a
 * stub or the real controller, as a singleton. The stub receives the mode Settings and the real
 * controller receives claimSettings, so each container gets only one implementation.
 */
using System;
using TalreLin.AccountServices.Installers;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.ExplorationMode
{
    [CreateAssetMenu(
        menuName = "TalreLin/Account Services/Create ExplorationModeScriptableInstaller",
        fileName = nameof(ExplorationModeScriptableInstaller))]
    public class ExplorationModeScriptableInstaller : StandaloneScriptableInstaller<IExplorationClaimController>
    {
        [Serializable]
        public class Settings
        {
            public bool stub;
            public bool enabled;
        }

        /// <summary>
        /// If the container has a Settings binding, it is injected here; otherwise the serialized
        /// asset values are kept.
        /// </summary>
        [SerializeField, InjectOptional]
        internal Settings settings;

        [SerializeField]
        internal ExplorationClaimController.Settings claimSettings;

        public override void InstallBindings()
        {
            // Bound as an instance, so components that inject ExplorationMode, such as the
            // toggler, share and change this one object.
            var explorationMode = new ExplorationMode() { Enabled = settings.enabled };
            Container.BindInstance(explorationMode);

            if (settings.stub)
            {
                Container
                    .BindInterfacesTo<ExplorationClaimControllerStub>()
                    .AsSingle()
                    .WithArguments(settings);
            }
            else
            {
                Container
                    .BindInterfacesTo<ExplorationClaimController>()
                    .AsSingle()
                    .WithArguments(claimSettings);
            }
        }
    }
}
