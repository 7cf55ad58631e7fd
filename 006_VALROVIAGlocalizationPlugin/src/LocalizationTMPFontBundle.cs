/*
 * Editor-creatable asset that holds a serialized list of TextMeshPro font localizations and
 * exposes them through the base bundle's contract.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Glocalization;

namespace VALROVIA.Glocalization.Plugin
{
    [CreateAssetMenu(menuName = "TalreLin/Glocalization/Create LocalizationTMPFontAssetBundle", fileName = "LocalizationTmpFontAssetBundle", order = 2)]
    public class LocalizationTMPFontBundle : LocalizationBundle<TMPro.TMP_FontAsset>
    {
        [SerializeField]
        private List<LocalizationTMPFont> localizations;
        /// <summary>
        /// Returns the serialized list itself, so entries edited in the inspector are exactly what
        /// callers enumerate.
        /// </summary>
        public override IEnumerable<ILocalization<TMPro.TMP_FontAsset>> Localizations => localizations;
    }
}
