/*
 * A toolbar button tied to one input event controller. A click reports the button through
 * onSelected, and the toolbar uses InputEventHandler and SetButtonColor to apply and show the
 * selection.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FractionShape_Sandbox.InputToolBar
{
    public class InputHandlerButton : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField]
        private InputEventControllerMono inputEventHandler = null;
        public InputEventControllerMono InputEventHandler { get { return inputEventHandler; } }

        [SerializeField]
        private Image background = null;

        /// <summary>
        /// A public delegate the toolbar adds to; with no subscriber, a click does nothing.
        /// </summary>
        public Action<InputHandlerButton> onSelected = null;

        #region IPointerClickHandler

        public void OnPointerClick(PointerEventData eventData)
        {
            if(onSelected!= null)
            {
                onSelected(this);
            }
        }

        #endregion

        public void SetButtonColor(Color _color)
        {
            background.color = _color;
        }
    }
}
