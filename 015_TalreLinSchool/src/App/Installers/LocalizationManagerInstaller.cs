/*
 * Installs localization, taking LocaleSettings as its install argument, which Zenject injects into
 * localeSettings. It binds the locale, module and localization managers as singletons together
 * with their interfaces, then runs the text, font and TMP font installers in the same container.
 */
using VALROVIA.Glocalization;
using VALROVIA.Glocalization.Plugin;
using Zenject;

namespace TalreLin.School.App.Installers
{
    public class LocalizationManagerInstaller : Installer<LocaleSettings, LocalizationManagerInstaller>
    {
        [Inject] LocaleSettings localeSettings;

        public override void InstallBindings()
        {
            Container.BindInterfacesAndSelfTo<LocaleManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<LocalizationModuleManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<LocalizationManager>().AsSingle();
            Installer<LocalizationTextInstaller>.Install(Container);
            Installer<LocalizationFontInstaller>.Install(Container);
            Installer<LocalizationTMPFontInstaller>.Install(Container);
        }
    }
}
