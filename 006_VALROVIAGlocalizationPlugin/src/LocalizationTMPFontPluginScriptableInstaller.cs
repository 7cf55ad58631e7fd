/*
 * Asset-based counterpart of the mono installer, created from the editor menu, which installs the
 * same bindings.
 */
using Zenject;
using VALROVIA.Glocalization;
using UnityEngine;
using TMPro;

namespace VALROVIA.Glocalization.Plugin
{
    [CreateAssetMenu(menuName = "TalreLin/Glocalization/Create LocalizationTMPFontPluginScriptableInstaller", fileName = "LocalizationTMPFontPluginScriptableInstaller", order = 1)]
    public class LocalizationTMPFontPluginScriptableInstaller : LocalizationPluginScriptableInstaller<TMP_FontAsset>
    {
        public override void InstallBindings()
        {
            // Both installers call the shared installer, so they register the manager identically
            // and binding changes belong there.
            LocalizationTMPFontInstaller.Install(Container);
        }
    }
}
