/*
 * Extends Unity's InputField so an owner can react to clicks, pointer presses, deselection and
 * every frame through plain delegate fields. Each override lets the base InputField handle the
 * event first, so focus and caret state are already updated when the callback runs.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.DisplaceableTools.Scripts.TeacherBlackBoard
{
    public class InputFieldBlackBoard : InputField
    {
        public Action<InputFieldBlackBoard, Vector3> OnInputFieldSelected;
        public Action<InputFieldBlackBoard, Vector3> OnInputFieldPointerDown;
        public Action<InputFieldBlackBoard> OnInputFieldDeselected;
        public Action<InputFieldBlackBoard> OnInputFieldUpdate;

        public void Start()
        {
        }

        public void Update()
        {
            // Fires every frame while enabled, which lets the owner poll the caret.
            if (OnInputFieldUpdate != null)
                OnInputFieldUpdate(this);
        }

        public override void OnPointerClick(PointerEventData eventData)
        {
            base.OnPointerClick(eventData);

            // eventData.position is in screen pixels and widens to a Vector3 with z 0.
            if (OnInputFieldSelected != null)
                OnInputFieldSelected(this, eventData.position);
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);

            if (OnInputFieldPointerDown != null)
                OnInputFieldPointerDown(this, eventData.position);
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);

            if (OnInputFieldDeselected != null)
                OnInputFieldDeselected(this);
        }
    }
}
