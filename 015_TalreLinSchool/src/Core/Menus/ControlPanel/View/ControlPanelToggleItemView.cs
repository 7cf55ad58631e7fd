using UnityEngine;
using UnityEngine.UI;
using Zenject;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Menus.ControlPanel.View
{
    /// <summary>
    /// Item exposing its serialized Toggle for callers to read or bind.
    /// </summary>
    public class ControlPanelToggleItemView : ControlPanelItemView
    {
        [SerializeField]
        private Toggle toggle;
        public Toggle Toggle => toggle;
    }
}
