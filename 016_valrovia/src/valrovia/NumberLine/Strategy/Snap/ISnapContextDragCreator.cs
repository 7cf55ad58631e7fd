/*
 * Extends a context snap ruler with cancelling, point validation, comparison and selection. It
 * adds a priority, a per-context AllowSnap check, and a direct screen-position result query.
 */
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public interface ISnapContextDragCreator<T> : ISnapContextRuler<T>, ICancelable, ISnapPointValidator, System.IComparable, ISelectable
    {
        int SnapPriority { get; }
        bool AllowSnap(T _context);
        SnapDragResult GetSnapDragResult(INumberLine _numberline, Vector3 _screenPosition);
    }
}
