/*
 * Installer asset that binds SceneContextLoader as a single instance under its interfaces and its
 * own type, and binds the serialized loader settings as an instance.
 */
using TalreLin.Zenject.SceneContextHierarchy;
using UnityEngine;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
    [CreateAssetMenu(menuName = "TalreLin/Account Services/Create SceneContextHierarchyScriptableInstaller", fileName = "SceneContextHierarchyScriptableInstaller")]
    public class SceneContextHierarchyScriptableInstaller : ScriptableObjectInstaller
    {
        [SerializeField]
        private SceneContextLoader.Settings settings;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<SceneContextLoader>()
                .AsSingle()
                .CopyIntoAllSubContainers();

            Container.BindInstance(settings);
        }
    }
}
