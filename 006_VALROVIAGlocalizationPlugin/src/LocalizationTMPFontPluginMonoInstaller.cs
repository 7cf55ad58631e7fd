/*
 * Scene-level installer that adds the TextMeshPro font plugin to a Zenject context by delegating
 * to the shared installer.
 */
using Zenject;
using VALROVIA.Glocalization;
using TMPro;

namespace VALROVIA.Glocalization.Plugin
{
    public class LocalizationTMPFontPluginMonoInstaller : LocalizationPluginMonoInstaller<TMP_FontAsset>
    {
        public override void InstallBindings()
        {
            LocalizationTMPFontInstaller.Install(Container);
        }
    }
}
