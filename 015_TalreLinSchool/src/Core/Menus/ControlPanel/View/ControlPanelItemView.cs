/*
 * Base control-panel item view whose Interactable ignores assignment and always reads true.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using valrovia.ViewSystem;

namespace TalreLin.School.Core.Menus.ControlPanel.View
{
    public class ControlPanelItemView : valrovia.ViewSystem.View
    { 
        public virtual bool Interactable
        {
            get => true;
            set { }
        }

        /// <summary>
        /// Visibility is set in Awake, from invisibleOnStart and visible. Start is overridden to do
        /// nothing.
        /// </summary>
        public virtual void Awake()
        {
            Initialize(!invisibleOnStart && visible);
        }

        public override void Start()
        { }
    }
}
