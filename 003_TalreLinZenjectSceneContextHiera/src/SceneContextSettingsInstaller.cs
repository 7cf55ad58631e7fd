/*
 * Holds a SceneContextLoader.Settings asset and binds it as an instance, so any container using
 * this installer can inject it.
 */
using Zenject;

namespace TalreLin.Zenject.SceneContextHierarchy
{
    [UnityEngine.CreateAssetMenu(menuName = "Create SceneSettings", fileName = "SceneSettings", order = 0)]
    public class SceneContextSettingsInstaller : ScriptableObjectInstaller
    {
        public SceneContextLoader.Settings scenes;
        public override void InstallBindings()
        {
            Container.BindInstance(scenes);
        }
    }
}
