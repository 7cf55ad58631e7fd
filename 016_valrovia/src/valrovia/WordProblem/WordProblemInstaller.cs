/*
 * Binds the serialized main settings instance into the Zenject container so it can be injected.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.WordProblem
{
    public class WordProblemInstaller : MonoInstaller
    {
        [SerializeField]
        private WorldProblemMain.Settings mainSettings;

        public override void InstallBindings()
        {
            Container.BindInstance(mainSettings);
        }
    }
}
