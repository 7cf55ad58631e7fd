/*
 * Registers the TextMeshPro font manager in a Zenject container.
 */
using Zenject;
using VALROVIA.Glocalization;
using TMPro;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationTMPFontInstaller : Installer<LocalizationTMPFontInstaller>
    {
        public override void InstallBindings()
        {
            // Binds the manager under every interface it implements, sharing one instance.
            Container.BindInterfacesTo<LocalizationTMPFontManager>().AsSingle();
        }
    }
}
