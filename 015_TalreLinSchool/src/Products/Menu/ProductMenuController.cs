/*
 * Drives a developer launch menu that lists the bundle's products and collects backend, browser,
 * accessibility, exploration, demo and save options from UI controls. On launch it binds them all
 * into Zenject's StaticContext container, then loads the chosen account services mode's start
 * scene through the transitioner. Start first removes whatever a previous launch left behind: it
 * unbinds those settings, disposes the ProductLocalizationLoader and destroys the ProjectContext,
 * so returning here and launching again starts clean. The user dialog system sits in the static
 * container from Awake until launch, and the save buttons erase stored product data only after a
 * Yes in its dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using TalreLin.AccountServices.Installers;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using TalreLin.AccountServices.UserDialog;
using TalreLin.AccountServices.UserDialog.Choice;
using TalreLin.School.Demo;
using TalreLin.School.Localization.Bridge;
using TalreLin.School.Products;
using TalreLin.School.Profiles;
using valrovia.ViewSystem;
using TalreLin.AccountServices.ExplorationMode;
using TalreLin.AccountServices.Storage;
using TalreLin.Accessibility;
using TalreLin.School.App.Installers;
using TalreLin.Transitions;
using UnityEngine.SceneManagement;
using Zenject;
using gw.unium;
using Component = UnityEngine.Component;

namespace TalreLin.School.Products.Menu
{
    public class ProductMenuController : MonoBehaviour
    {
        #region Serialized Fields

        [SerializeField] private ProductBundle productBundle;
        [SerializeField] private ProductViewer productViewer;
        [SerializeField] private Button launchButton;
        [SerializeField] private ScrollRect settingScrollRect;
        
        [Header("Backend")]
        [SerializeField] private List<AccountServicesScriptableInstaller> accountServices;
        [SerializeField] private Dropdown loginAccessDropdown;
        [SerializeField] private Toggle stubBackendToggle;
        [SerializeField] private Toggle debugResumeSynchronizationToggle;

        [Header("Browser Settings")]
        [SerializeField] private Dropdown iosBrowserDropdown;
        [SerializeField] private Dropdown androidBrowserDropdown;
        
        [Header("Options")]
        [InjectOptional]
        [SerializeField] protected ScriptableSceneTransitioner transitioner;
        
        [Header("Save")]
        [SerializeField] private Button cleanAllButton;
        [SerializeField] private Button cleanOneButton;
        [SerializeField] private Toggle freshLaunch;
        
        [Header("Demo")] 
        [SerializeField] private Toggle demoToggle;
        [SerializeField] private Button setAccountButton;
        [SerializeField] private Text accountIDField;
        [SerializeField] private DemoManagerInstaller.Settings demoSettings;

        [Header("Accessibility")] 
        [SerializeField] private Toggle useStubAccessibilityToggle;
        [SerializeField] private Toggle enableAccessibilityToggle;
        [SerializeField] private Toggle enableAccessibilityReaderToggle;
        /// <summary>
        /// Set once the user touches an accessibility toggle; launch then passes saveEnabledState
        /// as false.
        /// </summary>
        private bool overridePlayerPref;

        [Header("Exploration")] 
        [SerializeField] private Toggle useStubExplorationModeToggle;
        [SerializeField] private Toggle enableExplorationModeToggle;

        [Header("User Dialog")]
        [SerializeField] private UserDialogManager userDialog;

        [Header("Development")]
        [SerializeField] private UniumComponent unium;

        #endregion
        #region Fields
        /// <summary>
        /// The dropdown index maps to the list position because options are added in list order,
        /// which holds only if the dropdown starts with no options.
        /// </summary>
        private AccountServicesScriptableInstaller AccountServicesModeInstaller => accountServices[loginAccessDropdown.value];
        /// <summary>
        /// Starts at -1 cast into the enum. The dropdown listener writes only on user changes, and
        /// SetValueWithoutNotify(2) does not fire it, so launch binds -1 unless the user picked an
        /// option.
        /// </summary>
        private BackendScriptableInstaller.IOSBrowserOverrideSettings iosBrowserSettings = (BackendScriptableInstaller.IOSBrowserOverrideSettings) (-1);
        private BackendScriptableInstaller.AndroidBrowserOverrideSettings androidBrowserSettings = (BackendScriptableInstaller.AndroidBrowserOverrideSettings) (-1);
        #endregion
        #region Methods
        
        private void Awake()
        {
            // Opens the settings scroll view at its left edge.
            settingScrollRect.horizontalNormalizedPosition = 0;
            // Installed in Awake so the dialog service is in the static container before Start and
            // before any button handler can request a choice.
            InstallUserDialogSystem();
        }

        private void Start()
        {
            // Clears leftovers from an earlier launch before anything is bound again.
            CleanProductContext();
            InitializeProductViewer(); 
            InitializeLoginAccessModeDropdown();
            InitializeBrowserSettingsDropdown();
            InitializeAccessibilitySettingsDropdown();
            // Listeners are added after the toggles are initialized, so setting isOn there does
            // not flag overridePlayerPref.
            AddListeners();
            // Keeps the Unium object alive across the scene load started by LaunchProduct.
            DontDestroyOnLoad(unium.gameObject);
        }

        private void InitializeProductViewer()
        {
            productViewer.Initialize(productBundle);
        }

        private void InitializeLoginAccessModeDropdown()
        {
            foreach (var prefab in accountServices)
            {
                // Labels strip every "Login" and "Installer" substring from the mode's name, e.g.
                // "EmailLoginInstaller" becomes "EmailInstaller" and then "Email".
                loginAccessDropdown.options.Add(new Dropdown.OptionData(prefab.LoginAccessMode.name.Replace("Login", "").Replace("Installer","")));
            }
            // Selects the first mode without raising onValueChanged.
            loginAccessDropdown.SetValueWithoutNotify(0);
            loginAccessDropdown.RefreshShownValue();
        }
        
        private void InitializeAccessibilitySettingsDropdown()
        {
            enableAccessibilityToggle.isOn = WindowsTTS.IsScreenReaderDetected();
            // The result equals whether the stored UAP_Enabled_State is 1, because a stored 1
            // means the key exists. With a screen reader detected and no key, (true || false) &&
            // (0 == 1) gives false.
            enableAccessibilityToggle.isOn = (enableAccessibilityToggle.isOn || PlayerPrefs.HasKey("UAP_Enabled_State")) && 
                                             PlayerPrefs.GetInt("UAP_Enabled_State", 0) == 1;
            // The reader toggle starts out matching the accessibility toggle.
            enableAccessibilityReaderToggle.isOn = enableAccessibilityToggle.isOn;
        }
        
        private void InitializeBrowserSettingsDropdown()
        {
            // Initializing the iOS browser settings dropdown
            var iosOptions =
                Enum.GetNames(typeof(BackendScriptableInstaller.IOSBrowserOverrideSettings)).ToList();
            iosBrowserDropdown.AddOptions(iosOptions);
            // The selected index is cast straight to the enum, which matches the GetNames order
            // only when the enum values run 0, 1, 2 and so on.
            iosBrowserDropdown.onValueChanged.AddListener(value =>
            {
                iosBrowserSettings = (BackendScriptableInstaller.IOSBrowserOverrideSettings) value;
            });
            // Shows the third option without firing the listener, so iosBrowserSettings is not
            // changed by this call.
            iosBrowserDropdown.SetValueWithoutNotify(2);
            iosBrowserDropdown.RefreshShownValue();
            
            // Initializing the Android browser settings dropdown
            var androidOptions =
                Enum.GetNames(typeof(BackendScriptableInstaller.AndroidBrowserOverrideSettings)).ToList();
            androidBrowserDropdown.AddOptions(androidOptions);
            androidBrowserDropdown.onValueChanged.AddListener(value =>
            {
                androidBrowserSettings = (BackendScriptableInstaller.AndroidBrowserOverrideSettings) value;
            });
            // As for iOS, index 2 is shown and androidBrowserSettings is left unchanged.
            androidBrowserDropdown.SetValueWithoutNotify(2);
            androidBrowserDropdown.RefreshShownValue();
        }

        private void AddListeners()
        {
            launchButton.onClick.AddListener(OnLaunchClicked);
            demoToggle.onValueChanged.AddListener(OnDemoValueChanged);
            setAccountButton.onClick.AddListener(OnSetAccountClick);
            cleanAllButton.onClick.AddListener(OnCleanAllProductsClick);
            cleanOneButton.onClick.AddListener(OnCleanOneProductsClick);
            useStubAccessibilityToggle.onValueChanged.AddListener(OnUseAccessibilityValueChanged);
            enableAccessibilityToggle.onValueChanged.AddListener(OnEnableAccessibilityValueChanged);
        }

        #region Accessibility
        private void OnUseAccessibilityValueChanged(bool value)
        {
            overridePlayerPref = true;
            // Stub mode locks both real toggles and clears them. Launch reads them through
            // interactable, so they count as off while the stub is used.
            enableAccessibilityReaderToggle.interactable = !value;
            enableAccessibilityToggle.interactable = !value;
            if (value)
            {
                enableAccessibilityReaderToggle.isOn = false;
                enableAccessibilityToggle.isOn = false;
            }
        }
        
        private void OnEnableAccessibilityValueChanged(bool value)
        {
            // Any manual change marks the setting as chosen by the user.
            overridePlayerPref = true;
        }
        #endregion
        
        void OnLaunchClicked()
        {
            // Shows the product list titled with the mode name; LaunchProduct runs once, for the
            // next product picked.
            productViewer.DoWithSelected("Launch " + AccountServicesModeInstaller.LoginAccessMode.name, LaunchProduct);
        }

        void LaunchProduct(Product product)
        {
            // Tears down the menu's own listeners and dialog system before binding launch settings
            // and leaving the scene.
            productViewer.Dispose();
            UninstallUserDialogSystem();
            iosBrowserDropdown.onValueChanged.RemoveAllListeners(); 
            androidBrowserDropdown.onValueChanged.RemoveAllListeners();

            // Each binding goes into the static container, which outlives this scene.
            // CleanProductContext removes them when this menu starts again, so they can be bound
            // afresh.
            StaticContext.Container.BindInstance(new ProfileOnlineManagerInstaller.DebugSettings
            {
                debug = debugResumeSynchronizationToggle.isOn
            });
            
            StaticContext.Container.BindInstance(product);
            StaticContext.Container.BindInstance(new DataStorageInitializer.Settings
            {
                cleanSave = freshLaunch.isOn
            });
            // demoSettings carries any changes from the demo toggle and the set-account button.
            StaticContext.Container.BindInstance(demoSettings);
            StaticContext.Container.BindInstance(AccountServicesModeInstaller);
            // These hold -1 unless the user changed the matching dropdown.
            StaticContext.Container.BindInstance(androidBrowserSettings);
            StaticContext.Container.BindInstance(iosBrowserSettings);
            StaticContext.Container.BindInstance(new BackendScriptableInstaller.Settings
            {
                useStubs = stubBackendToggle.isOn
            });
            StaticContext.Container.BindInstance(new ExplorationModeScriptableInstaller.Settings
            {
                enabled = enableExplorationModeToggle.isOn,
                stub = useStubExplorationModeToggle.isOn
            });
            // interactable is false while stub accessibility is on, so isEnabled and
            // isReaderEnabled are then false regardless of isOn. saveEnabledState stays true only
            // if the user never touched the accessibility toggles.
            StaticContext.Container.BindInstance(new AccessibilityInstaller.Settings
            {
                useStub = useStubAccessibilityToggle.isOn,
                isEnabled = enableAccessibilityToggle.interactable && enableAccessibilityToggle.isOn,
                isReaderEnabled = enableAccessibilityReaderToggle.interactable && enableAccessibilityReaderToggle.isOn,
                saveEnabledState = !overridePlayerPref
            });
            
            // An accessibility manager already present is destroyed along with its GameObject
            // before the scene changes.
            var accessibilityManager = FindObjectOfType<UAP_AccessibilityManager>();
            if (accessibilityManager != null)
            {
                Destroy(accessibilityManager.gameObject);
            }
            
            // transitioner has to be set, by the inspector or by injection, for launch to proceed;
            // the scene loaded is the selected mode's StartScene.
            transitioner.Transition(async token =>
            {
                await SceneManager.LoadSceneAsync(AccountServicesModeInstaller.StartScene).ToUniTask();
            });
        }

        void OnApplicationQuit()
        {
            Application.quitting -= OnApplicationQuit;
            // Clearing on quit removes the product bindings from the static container and disposes
            // the localization loader.
            CleanProductContext();
        }

        void CleanProductContext()
        {
            UnbindProductContext();

            // Only an existing ProjectContext is touched, and its container must have a
            // ProductLocalizationLoader bound, since Resolve throws otherwise. Disposing the
            // loader strips product modules from the locales, then the ProjectContext is destroyed
            // so a later launch does not reuse it.
            if (ProjectContext.HasInstance)
            {
                ProjectContext.Instance.Container.Resolve<ProductLocalizationLoader>().Dispose();
                Destroy(ProjectContext.Instance.gameObject);
            }
            
        }

        /// <summary>
        /// Unbinds each type LaunchProduct binds, checking HasBinding first so this also works when
        /// nothing is bound, as on the first Start. A type newly bound at launch needs an entry
        /// here too.
        /// </summary>
        void UnbindProductContext()
        {
            var container = StaticContext.Container;

            if (container.HasBinding<Product>())
            {
                container.Unbind<Product>();
            }
            
            if (container.HasBinding<DataStorageInitializer.Settings>())
            {
                container.Unbind<DataStorageInitializer.Settings>();
            }
            
            if (container.HasBinding<DemoManagerInstaller.Settings>())
            {
                container.Unbind<DemoManagerInstaller.Settings>();
            }
            
            if(container.HasBinding<AccountServicesScriptableInstaller>())
            {
                container.Unbind<AccountServicesScriptableInstaller>();
            }

            if (container.HasBinding<BackendScriptableInstaller.Settings>())
            {
                container.Unbind<BackendScriptableInstaller.Settings>();
            }
            
            if (container.HasBinding<BackendScriptableInstaller.IOSBrowserOverrideSettings>())
            {
                container.Unbind<BackendScriptableInstaller.IOSBrowserOverrideSettings>();
            }

            if (container.HasBinding<BackendScriptableInstaller.AndroidBrowserOverrideSettings>())
            {
                container.Unbind<BackendScriptableInstaller.AndroidBrowserOverrideSettings>();
            }

            if (container.HasBinding<ProfileOnlineManagerInstaller.DebugSettings>())
            {
                container.Unbind<ProfileOnlineManagerInstaller.DebugSettings>();
            }
            
            if (StaticContext.Container.HasBinding<TalreLin.Accessibility.AccessibilityInstaller.Settings>())
            {
                StaticContext.Container.Unbind<TalreLin.Accessibility.AccessibilityInstaller.Settings>();
            }
            
            if (container.HasBinding<ExplorationModeScriptableInstaller.Settings>())
            {
                container.Unbind<ExplorationModeScriptableInstaller.Settings>();
            }
        }

        public void OnDemoValueChanged(bool value)
        {
            // Edits the serialized settings object that LaunchProduct binds, so its value at
            // launch time is what the demo installer gets.
            demoSettings.isDemoMode = value; 
        }

        public void OnSetAccountClick()
        {
            // The account ID is read from the text field at click time; later edits need another
            // click.
            demoSettings.useCustomAccountID = true;
            demoSettings.customAccountID = accountIDField.text; 
        }

        public void OnCleanAllProductsClick()
        {
            const string title = "Are you sure?";
            const string question = "This will erase all saved data for all products";

            // Only a Yes erases, and then for every product in the bundle. AddTo(this) disposes
            // the subscription when this component's GameObject is destroyed.
            userDialog.RequestChoice(title, question, "Yes", "No")
                .Subscribe(choice =>
                {
                    if (choice)
                    {
                        foreach (var product in productBundle.Products)
                        {
                            ProductFilesDataStorage.CleanProductStorage(product);
                        }
                    }
                }).AddTo(this);
        }

        public void OnCleanOneProductsClick()
        {
            // Both handlers are local functions so they can unsubscribe themselves. They stay
            // attached while the viewer is visible and are removed once it hides.
            void OnVisibleChange(IView obj)
            {
                if (!obj.Visible)
                {
                    productViewer.onProductSelected -= OnProductSelected;
                    productViewer.OnVisibleChange -= OnVisibleChange;
                }
            }
            
            // Each pick while the list is open asks again, so several products can be cleaned in
            // one visit.
            void OnProductSelected(Product product)
            {
                const string title = "Are you sure?";
                var question = $"This will erase all saved data for {product}";

                userDialog.RequestChoice(title, question, "Yes", "No")
                    .Subscribe(choice =>
                    {
                        if (!choice)
                            return;

                        ProductFilesDataStorage.CleanProductStorage(product);
                    }).AddTo(this);
            }

            productViewer.Title = "Select product to clean";
            productViewer.SetVisible(true);
            productViewer.onProductSelected += OnProductSelected;
            productViewer.OnVisibleChange += OnVisibleChange;
        }

        private void InstallUserDialogSystem()
        {
            var container = StaticContext.Container;
            // Registers the dialog manager in the static container; UninstallUserDialogSystem
            // removes it at launch.
            UserDialogSystemInstaller.Install(container, userDialog);
        }

        private void UninstallUserDialogSystem()
        {
            var container = StaticContext.Container;
            UserDialogSystemInstaller.Uninstall(container);
        }
        #endregion
    }
}
