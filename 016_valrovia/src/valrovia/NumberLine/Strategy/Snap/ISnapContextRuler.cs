/*
 * Snap ruler first initialized with a line and an origin point. TrySnap returns success and writes
 * into the caller's SnapDragResult by ref.
 */
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public interface ISnapContextRuler<T> : ICancelable
    {
        void Initialize( INumberLine _numberline, NumberLinePoint _originPoint);
        bool TrySnap(T _context, INumberLine _numberline, Vector3 _screenPosition, ref SnapDragResult _snapDragResult);
    }
}
