// Tests of 015's developer product menu through ProductMenuController as its scene holds it.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.School.Demo;
using TalreLin.School.Products;
using TalreLin.School.Products.Menu;
using TalreLin.Transitions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace School.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own menu scene, built by
    /// the constructor.
    /// </summary>
    public class ProductMenuTests : EngineTest
    {
        /// <summary>
        /// school is the shipped product asset and other is a second product made in memory and
        /// named Other; with two products, a test can show that only the picked one is affected.
        /// </summary>
        readonly Product school, other;
        readonly GameObject scene;

        public ProductMenuTests() : base(RepoPath("001_TalreLinAccountServices/Resources"), RepoPath("015_TalreLinSchool/Resources"), RepoPath("024_VALROVIAGlocalization/Resources"))
        {
            school = Resources.Load<Product>("School/Product");
            other = Serialized(ScriptableObject.CreateInstance<Product>(), "productName", "Other");
            // The scene's objects, set up while its root is inactive (as a loaded scene is before Awake).
            scene = new GameObject("Menu");
            var prefabs = new GameObject("Prefabs");
            scene.SetActive(false);
            // Prefabs is never activated, so the button template and the Unium component under it
            // never wake.
            prefabs.SetActive(false);
            T Ui<T>(string name, GameObject parent = null) where T : Component => (T)Add(name, typeof(T), parent);
            // Add takes a runtime Type so the field loop below can create each widget as its
            // field's own type; a null parent puts the object under scene.
            Component Add(string name, System.Type type, GameObject parent) { var go = new GameObject(name); go.transform.SetParent((parent ?? scene).transform); return go.AddComponent(type); }
            var button = Ui<ProductChoiceButton>("ProductButton", prefabs);
            // Serialized's result is passed on as the next target, so nested calls set several
            // fields on one object; here the template's button and label sit on its own
            // GameObject.
            Serialized(Serialized(button, "button", button.gameObject.AddComponent<Button>()), "label", button.gameObject.AddComponent<Text>());
            var viewer = Ui<ProductViewer>("Viewer");
            // The viewer's own transform is its button container, and it lies under scene, so Pick
            // can find the product buttons with GetComponentsInChildren on scene.
            Serialized(Serialized(Serialized(viewer, "title", Ui<Text>("Title")), "buttonContainer", viewer.transform), "buttonPrefab", button);
            var menu = Ui<ProductMenuController>("Controller");
            // Each widget of the menu on its own object, named after its field.
            foreach (var field in menu.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => typeof(UIBehaviour).IsAssignableFrom(f.FieldType)))
                Serialized(menu, field.Name, Add(field.Name, field.FieldType, null));
            Serialized(Serialized(Serialized(menu, "productBundle", Serialized(ScriptableObject.CreateInstance<ProductBundle>(), "products", new List<Product> { school, other })), "productViewer", viewer), "demoSettings", new DemoManagerInstaller.Settings());
            // The launch test sets the login dropdown to 1 and expects a login mode named Online
            // to be bound.
            Serialized(menu, "accountServices", new[] { "School/AccountServicesScriptableInstaller", "AccountServices/OnlineAccountServicesScriptableInstaller" }
                .Select(Resources.Load<AccountServicesScriptableInstaller>).ToList());
            Serialized(menu, "transitioner", Resources.Load<ScriptableSceneTransitioner>("AccountServices/ScriptableSceneTransitioner"));
            // The dialog system is instantiated under the still inactive scene, so it wakes
            // together with the menu; the clean test later finds its UserChoiceDialog.
            Serialized(menu, "userDialog", Object.Instantiate(Resources.Load<GameObject>("AccountServices/UserDialogSystem"), scene.transform).GetComponent<UserDialogManager>());
            // Unium's HTTP server is no part of the menu's jobs: it stays inactive.
            Serialized(menu, "unium", Ui<gw.unium.UniumComponent>("Unium", prefabs));
            // Activating the root wakes every child at once, after all fields are set; the frame
            // played afterwards lets each test start from a running menu.
            scene.SetActive(true);
            Player.Frame();
        }

        public override void Dispose()
        {
            // SceneContext.RegisterScene is static, so the launch test's registration is removed
            // here to keep it out of later tests.
            SceneContext.UnregisterScene("ScLoginAccess");
            base.Dispose();
        }

        /// <summary>
        /// Transform.Find with a plain name searches direct children only, which is where Add put
        /// each widget.
        /// </summary>
        T At<T>(string name) => scene.transform.Find(name).GetComponent<T>();

        /// <summary>
        /// First throws when no button shows the product, which fails the test if the menu never
        /// listed it.
        /// </summary>
        void Pick(Product product) =>
            scene.GetComponentsInChildren<ProductChoiceButton>().First(b => b.Product == product).GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void LaunchBindsTheProductTheChosenLoginModeAndTheSettingsThenLoadsItsStartScene()
        {
            SceneContext.RegisterScene("ScLoginAccess", _ => { });
            At<Dropdown>("loginAccessDropdown").value = 1;
            At<Toggle>("freshLaunch").isOn = true;
            At<Button>("launchButton").onClick.Invoke();
            Pick(school);
            // The scene change takes several frames; if it has not happened after 100, the last
            // assertion fails.
            for (var frame = 0; frame < 100 && SceneManager.GetActiveScene().name != "ScLoginAccess"; frame++) Player.Frame();

            var container = StaticContext.Container;
            Assert.Same(school, container.Resolve<Product>());
            Assert.Equal("Online", container.Resolve<AccountServicesScriptableInstaller>().LoginAccessMode.name);
            Assert.True(container.Resolve<TalreLin.School.App.Installers.DataStorageInitializer.Settings>().cleanSave);
            Assert.False(container.HasBinding<IUserDialogManager>());
            Assert.Equal("ScLoginAccess", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void CleanOneErasesOnlyThePickedProductsFilesAfterTheUserSaysYes()
        {
            string Folder(Product product) => ProductFilesDataStorage.GetProductStorageFolderPath(product);
            // Each product folder gets one file, so clearing the wrong folder, or both, would
            // show.
            foreach (var product in new[] { school, other })
                File.WriteAllText(Path.Combine(Directory.CreateDirectory(Folder(product)).FullName, "app.json"), "{}");
            At<Button>("cleanOneButton").onClick.Invoke();
            Pick(other);
            UserChoiceDialog Open() => Object.FindObjectsOfType<UserChoiceDialog>().FirstOrDefault();
            // The confirmation dialog appears some frames after the pick; the test fails if it has
            // not opened within 100.
            for (var frame = 0; Open() == null; frame++) { Assert.True(frame < 100); Player.Frame(); }
            // Ok is the user's yes, and only after it are the files expected to be gone.
            Open().transform.Find("Ok").GetComponent<Button>().onClick.Invoke();

            Assert.Empty(Directory.GetFiles(Folder(other)));
            Assert.Single(Directory.GetFiles(Folder(school)));
        }
    }
}
