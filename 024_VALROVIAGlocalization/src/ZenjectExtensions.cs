#if ZENJECT_ENABLED
using System.Collections.Generic;
using ModestTree;
using UnityEngine;
using VALROVIA.Glocalization.Plugin;

namespace VALROVIA.Glocalization
{
    public class GlocalizationInstaller : Zenject.Installer<LocaleSettings, GlocalizationInstaller>
    {
        private readonly LocaleSettings localeSettings;
        
        public GlocalizationInstaller(LocaleSettings localeSettings)
        {
            this.localeSettings = localeSettings;
        }

        public override void InstallBindings()
        {
            if (!Container.HasBinding<LocaleSettings>() && localeSettings)
            {
                Container.Bind<LocaleSettings>().FromInstance(localeSettings);
            }

            Container.BindInterfacesAndSelfTo<LocaleManager>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<LocalizationModuleManager>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<LocalizationManager>()
                .AsSingle();

            Container.BindInterfacesAndSelfTo<LocalizerManager>()
                .AsSingle();
        }
    }

    public class GlocalizationMonoInstaller : Zenject.MonoInstaller
    {
        [Zenject.Inject(Optional = true)]
        [SerializeField]
        private LocaleSettings localeSettings;

        public override void InstallBindings()
        {
            GlocalizationInstaller.Install(Container, localeSettings);
            foreach (ILocalizationPlugin plugin in this.GetComponents<ILocalizationPlugin>())
            {
                plugin.Install(Container);
            }
        }
    }
    
    [CreateAssetMenu(menuName = "TalreLin/Glocalization/Create GlocalizationScriptableInstaller", fileName = "GlocalizationScriptableInstaller", order = 0)]
    public class GlocalizationScriptableInstaller : Zenject.ScriptableObjectInstaller<GlocalizationScriptableInstaller>
    {
        [Zenject.Inject(Optional = true)]
        [SerializeField]
        private LocaleSettings settings;
        
        [SerializeField]
        private List<LocalizationPluginScriptableInstaller> plugins;

        public override void InstallBindings()
        {
            GlocalizationInstaller.Install(Container, settings);
            foreach (LocalizationPluginScriptableInstaller installer in plugins)
            {
                installer.Install(Container);
            }
        }

        public void Install(Zenject.DiContainer container)
        {
            container.Inject(this);
            InstallBindings();
        }
    }

    public abstract class LocalizationPluginScriptableInstaller : Zenject.ScriptableObjectInstaller, ILocalizationPlugin
    {
        public abstract void Install(Zenject.DiContainer container);
    }

    public abstract class LocalizationPluginScriptableInstaller<T> : LocalizationPluginScriptableInstaller
    {
        public abstract override void InstallBindings();

        public override void Install(Zenject.DiContainer container)
        {
            container.Inject(this);
            InstallBindings();
            Assert.That(Container.HasBinding(typeof(ILocalizationTypeManager<T>)));
        }
    }
}
#endif
