/*
 * An input tool that puts a shape into editing. SelectObjects finds an EditableShape on or below
 * the hit object, and a click on it calls Edit after the base handler runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FractionShape_Sandbox.InputTools
{
    public class InputEventControllerSwitch : InputEventControllerMono
    {
        /// <summary>
        /// Accepts only a single argument of type EditableShape; anything else gives null.
        /// </summary>
        private EditableShape GetEditableShapeTools(params object[] _args)
        {
            EditableShape returned = null;
            if (_args != null && _args.Length == 1 && _args[0] is EditableShape)
            {
                returned = _args[0] as EditableShape;
            }
            return returned;
        }

        public override object[] SelectObjects(GameObject _root)
        {
            object[] returned = null;

            // With no EditableShape on or below the root, this returns null, so the hit yields no
            // target.
            EditableShape EditableShape = _root.GetComponentRecu<EditableShape>();
            if (EditableShape != null)
            {
                returned = new object[1];
                returned[0] = EditableShape;
            }
            return returned;
        }

        public override void Clicked(PointerEventData _eventData, params object[] _args)
        {
            base.Clicked(_eventData, _args);

            EditableShape editableShape = GetEditableShapeTools(_args);
            if (editableShape != null)
            {
                editableShape.Edit();
            }
        }
    }
}
