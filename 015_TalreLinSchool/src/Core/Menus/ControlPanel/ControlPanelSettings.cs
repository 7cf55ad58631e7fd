/*
 * Defines a ScriptableObject asset that lists control-panel tools. Each entry holds a tool name
 * and an availability flag. The list is created from the asset menu and exposed read-only to the
 * code that loads it.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Core.Progression;
using TalreLin.School.Products;
using UnityEngine;
using Zenject;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Menus.ControlPanel
{
    [CreateAssetMenu(fileName = "ControlPanelSettings", menuName = "We Want To Create/ControlPanelSettings", order = 1)]
    public class ControlPanelSettings : ScriptableObject
    {
        [SerializeField]
        private List<ControlPanelItemInfo> inputToolsInfo = new List<ControlPanelItemInfo>();
        /// <summary>
        /// Callers get an enumerable they cannot add to or remove from.
        /// </summary>
        public IEnumerable<ControlPanelItemInfo> InputToolsInfo => inputToolsInfo;

        /// <summary>
        /// This class is Serializable so Unity stores its entries inside the asset.
        /// </summary>
        [Serializable]
        public class ControlPanelItemInfo
        {
            [SerializeField]
            private string toolName = "";
            public string ToolName => toolName;

            /// <summary>
            /// A tool counts as unavailable unless the asset sets this flag.
            /// </summary>
            [SerializeField]
            private bool toolAvailable = false;
            public bool ToolAvailable => toolAvailable;
        }
    }
}
