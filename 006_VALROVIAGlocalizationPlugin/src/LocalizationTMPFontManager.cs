/*
 * Specializes the generic type manager for TextMeshPro fonts by naming the bundle type it handles.
 */
namespace VALROVIA.Glocalization.Plugin
{
    using System;
    using TMPro;

    public class LocalizationTMPFontManager : LocalizationTypeManager<TMP_FontAsset>
    {
        public override Type LocalizationBundleType => typeof(LocalizationTMPFontBundle);
    }
}
