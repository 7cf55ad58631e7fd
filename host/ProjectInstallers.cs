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
            // The product the app runs as: the product menu binds it in the static container before the project context.
            StaticContext.Container.BindInstance(Resources.Load<TalreLin.School.Products.Product>("School/Product"));
            context.NormalInstallers = new InstallerBase[] { new TalreLin.School.Products.ProductInstaller(), new PrefabInstaller() };
            var dialogs = Object.Instantiate(Resources.Load<GameObject>("AccountServices/UserDialogSystem"), context.transform);
            // AppInstaller installs the account services (storage, login, profiles, play sessions, localization) itself.
            var app = Object.Instantiate(Resources.Load<GameObject>("School/AppInstaller"), context.transform);
            context.Installers = new[] { dialogs.GetComponent<MonoInstaller>(), app.GetComponent<MonoInstaller>() };
        }

        /// <summary>The accessibility manager, screen orientation and transition settings, spinner and resource bundles on the ProjectContext prefab.</summary>
        class PrefabInstaller : Installer<PrefabInstaller>
        {
            public override void InstallBindings()
            {
                Container.BindInstance(new GameObject("UAP").AddComponent<UAP_AccessibilityManager>());
                Container.BindInstance(Resources.Load<VALROVIA.ScreenOrientationManagement.ScreenOrientationSettings>("School/ScreenOrientationSettings"));
                Container.BindInstance(new TalreLin.Transitions.SceneTransitioner.Settings { resourcePath = "AccountServices/SceneTransition" });
                // Under the project context, as on the prefab: AppInstaller clears the container's default parent, and a loose
                // object of the boot scene would be destroyed when the first scene loads.
                Container.Bind<SpinnerView>().FromComponentInNewPrefabResource("AccountServices/SpinnerView").UnderTransform(_ => ProjectContext.Instance.transform).AsSingle();
                // The resource bundles that the valuable and pipe banks load by alias (empty: an alias is its Resources path).
                foreach (var id in new[] { "Valuables", "Pipes" })
                    Container.Bind<TalreLin.School.Utilities.ResourceAsset.ResourceBundle>().WithId(id).FromInstance(ScriptableObject.CreateInstance<TalreLin.School.Utilities.ResourceAsset.ResourceBundle>());
            }
        }
    }
}
