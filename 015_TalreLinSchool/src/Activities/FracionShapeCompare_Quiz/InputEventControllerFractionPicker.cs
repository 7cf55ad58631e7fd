/*
 * Turns a click on any object carrying an IFraction into an event. SelectObjects finds the
 * fraction under the clicked root and packs it as the single argument, and Clicked unpacks it and
 * raises onFracionPicked.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using VALROVIA.FractionTool;
using VALROVIA.InputEventSystem;

namespace TalreLin.School.Activities.FracionShapeCompare_Quiz
{
    public class InputEventControllerFractionPicker : InputEventControllerMono
    {
        public event Action<IFraction> onFracionPicked;

        /// <summary>
        /// Returns null unless exactly one argument is given and it is an IFraction.
        /// </summary>
        IFraction GetFraction(params object[] _args)
        {
            IFraction res = null;
            if (_args != null && _args.Length == 1 && _args[0] is IFraction)
            {
                res = _args[0] as IFraction;
            }

            return res;
        }

        public override object[] SelectObjects(GameObject _root)
        {
            object[] res = null;
            // Searches the clicked object and its children; when no fraction is found, the result
            // is null.
            IFraction fraction = _root.GetComponentRecu<IFraction>();
            if (fraction != null)
            {
                res = new object[1];
                res[0] = fraction;
            }

            return res;
        }

        public override void Clicked(PointerEventData _eventData, params object[] _args)
        {
            base.PointerDown(_eventData, _args);
            IFraction frac = GetFraction(_args);
            // Nothing is raised when the argument is missing or when no handler is subscribed.
            if (frac != null && onFracionPicked != null)
                onFracionPicked(frac);
        }

    }
}
