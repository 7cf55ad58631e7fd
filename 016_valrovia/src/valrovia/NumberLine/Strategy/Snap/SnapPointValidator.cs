/*
 * Base for cancelable steps that yield successive SnapDragResult values until a snapped point is
 * accepted.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public abstract class SnapPointValidator : Cancelable, ISnapPointValidator
    {
        public abstract IEnumerator<SnapDragResult> ValidatePoint(SnapDragResult _snapDragResult);
    }
}
