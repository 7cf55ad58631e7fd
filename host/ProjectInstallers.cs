// The project-level installers that Unity's ProjectContext prefab would hold, with the settings assets they are handed
// (shipped as data next to the parts, read through the stand-in's Resources). It grows as the parts that bind
// project services come into the build.
using System.Linq;
using TalreLin.AccountServices.Storage;
using TalreLin.Views.Spinners;
using UnityEngine;
using Zenject;

namespace School.Host
{
    public static class ProjectInstallers
    {
        public static void Install(ProjectContext context)
        {
            // What the project context holds under the account services until 015's AppInstaller comes into the build.
            context.NormalInstallers = new InstallerBase[] { new PrefabInstaller() };
            var dialogs = Object.Instantiate(Resources.Load<GameObject>("AccountServices/UserDialogSystem"), context.transform);
            context.Installers = new[] { dialogs.GetComponent<MonoInstaller>() };
            // The account services install localization, storage, login, profiles and play sessions from these assets.
            context.ScriptableObjectInstallers = new[] { "SceneContextHierarchyScriptableInstaller", "AccountServicesScriptableInstaller" }
                .Select(name => Resources.Load<ScriptableObjectInstaller>("AccountServices/" + name)).ToArray();
        }

        /// <summary>The accessibility manager and spinner on the ProjectContext prefab; the storage manager AppInstaller installs first.</summary>
        class PrefabInstaller : Installer<PrefabInstaller>
        {
            public override void InstallBindings()
            {
                Container.BindInstance(new GameObject("UAP").AddComponent<UAP_AccessibilityManager>());
                DataStorageManagerInstaller.Install(Container, new DataStorageManager.Settings());
                Container.Bind<SpinnerView>().FromComponentInNewPrefabResource("AccountServices/SpinnerView").AsSingle();
            }
        }
    }
}
