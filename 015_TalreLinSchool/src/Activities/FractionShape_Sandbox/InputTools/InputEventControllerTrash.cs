/*
 * An input tool that deletes objects. SelectObjects finds a Trashable on or below the hit object,
 * and PointerDown calls its Trash method.
 */
using TalreLin.School.Activities.FractionShape_Sandbox.Trashable;
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FractionShape_Sandbox.InputTools
{
    public class InputEventControllerTrash : InputEventControllerMono
    {
        /// <summary>
        /// Accepts only a single argument of type Trashable; anything else gives null.
        /// </summary>
        private Trashable.Trashable GetTrashable(params object[] _args)
        {
            Trashable.Trashable returned = null;
            if (_args != null && _args.Length == 1 && _args[0] is Trashable.Trashable)
            {
                returned = _args[0] as Trashable.Trashable;
            }
            return returned;
        }

        public override object[] SelectObjects(GameObject _root)
        {
            object[] returned = null;

            Trashable.Trashable trashable = _root.GetComponentRecu<Trashable.Trashable>();
            if (trashable != null)
            {
                returned = new object[1];
                returned[0] = trashable;
            }
            return returned;
        }

        /// <summary>
        /// This acts on pointer down rather than on a full click, so an object is trashed as soon
        /// as it is pressed. The base handler runs first.
        /// </summary>
        public override void PointerDown(PointerEventData _eventData, params object[] _args)
        {
            base.PointerDown(_eventData, _args);

            Trashable.Trashable trashable = GetTrashable(_args);
            if (trashable != null)
            {
                trashable.Trash();
            }
        }
    }
}
