/*
 * Collider-based drop area that trashes a dropped object. It acts only when the drop came from an
 * InputEventControllerMove and a Trashable is found through GetComponentRecu; other drops are
 * ignored.
 */
using UnityEngine;
using VALROVIA.InputEventSystem;
using TalreLin.School.Activities.FractionShape_Sandbox.InputTools;

namespace TalreLin.School.Activities.FractionShape_Sandbox.Trashable
{
    public class TrashableDropArea : InputEventCollider2DDropArea
    {
        protected override void DropedInArea(IInputEventController _eventHandler, GameObject _goDroped)
        {
            if(_eventHandler is InputEventControllerMove && _goDroped != null)
            {
                Trashable trashable = _goDroped.GetComponentRecu<Trashable>();
                if(trashable != null)
                {
                    trashable.Trash();
                }
            }
        }
    }
}
