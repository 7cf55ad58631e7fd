/*
 * An asset describing a third-party component: its name, license text and the platforms it ships
 * on.
 */
using System;
using System.Linq;
using Zenject;

namespace TalreLin.AccountServices.Legal
{
    using UnityEngine;

    [Serializable]
    [CreateAssetMenu(
        menuName = "TalreLin/Account Services/Create ThirdPartyComponent",
        fileName = "ThirdPartyComponent.asset"
    )]
    public class ThirdPartyComponent : ScriptableObject
    {
        public string componentName;
        public TextAsset licenseText;

        public RuntimePlatform[] runtimePlatforms;

        /// <summary>
        /// An empty platform array matches every platform.
        /// </summary>
        public bool Targets(RuntimePlatform platform)
        {
            return runtimePlatforms.Length == 0 || runtimePlatforms.Contains(platform);
        }
    }
}
