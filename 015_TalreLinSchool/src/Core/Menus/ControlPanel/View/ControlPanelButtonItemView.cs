/*
 * Control-panel item that exposes the Button set in the inspector, so callers can hook its clicks.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Menus.ControlPanel.View
{
    public class ControlPanelButtonItemView : ControlPanelItemView
    {
        [SerializeField]
        private Button button;
        public Button Button => button;
    }
}
