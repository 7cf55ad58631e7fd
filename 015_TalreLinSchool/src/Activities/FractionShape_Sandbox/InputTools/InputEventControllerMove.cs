/*
 * An input tool that drags whatever object the pointer hits, except those listed in
 * rejectedGameObject. BeginDrag records the offset between the pointer and the object, and Drag
 * keeps that offset so the object moves without jumping to the pointer. UI objects are moved in
 * screen space and other objects in world space through the main camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FractionShape_Sandbox.InputTools
{
    public class InputEventControllerMove : InputEventControllerMono
    {

        public List<GameObject> rejectedGameObject = new List<GameObject>();

        private Vector3 startAnchor = Vector3.zero;

        /// <summary>
        /// Returning null for a rejected object leaves this tool with nothing to act on.
        /// </summary>
        public override object[] SelectObjects(GameObject _root)
        {
            object[] returned = null;
            if (!rejectedGameObject.Contains(_root))
            {
                    returned = new object[1];
                    returned[0] = _root;

            }
            return returned;
        }

        public override void BeginDrag(PointerEventData _eventData, params object[] _args)
        {
            if (_args != null && _args.Length == 1 && _args[0] is GameObject)
            {
                Transform t = (_args[0] as GameObject).transform;
                if (t is RectTransform)
                {
                    RectTransform rectTransform = t as RectTransform;
                    Vector3 screenPoint = _eventData.position;
                    // For example, a pointer at (100, 50) and an object at (90, 40) give an offset
                    // of (10, 10); dragging to (200, 80) then places the object at (190, 70).
                    startAnchor = screenPoint - rectTransform.position;
                    // Z is cleared so the offset moves the object only in the screen plane.
                    startAnchor.z = 0;
                }
                else
                {
                    // Non-UI objects use the pointer converted to world space, so the offset is in
                    // world units.
                    startAnchor = Camera.main.ScreenToWorldPoint(_eventData.position) - t.position;
                }
            }
            base.BeginDrag(_eventData, _args);
        }

        public override void Drag(PointerEventData _eventData, params object[] _args)
        {
            if (_args != null && _args.Length == 1 && _args[0] is GameObject)
            {
                // These branches must match those in BeginDrag, since startAnchor is in screen
                // units for RectTransforms and in world units otherwise.
                Vector3 pointerPoint = Camera.main.ScreenToWorldPoint(_eventData.position);
                GameObject gameObject = _args[0] as GameObject;
                Transform t = gameObject.transform;
                if (t is RectTransform)
                {
                    pointerPoint = _eventData.position;
                    t.position = pointerPoint - startAnchor;
                }
                else
                {
                    gameObject.transform.position = pointerPoint - startAnchor;
                }
            }
            base.Drag(_eventData, _args);
        }
    }
}
