/*
 * Pairs a TextMeshPro font asset with the base localization entry, serialized so Unity stores it
 * inside its bundle.
 */
using TMPro;
using UnityEngine;
using VALROVIA.Glocalization;

namespace VALROVIA.Glocalization.Plugin
{
    [System.Serializable]
    public class LocalizationTMPFont : Localization<TMP_FontAsset>
    {
        [SerializeField]
        private TMP_FontAsset resource;
        public override TMP_FontAsset Resource => resource;
    }
}
