/*
 * Holds an origin point set for a given line, and maps a screen position to a snapped
 * NumberLinePoint.
 */
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public interface ISnapRuler
    {
        NumberLinePoint OriginPoint { get; }
        void SetOriginPoint(INumberLine _numberline, NumberLinePoint _originPoint);
        NumberLinePoint GetSnapValue( INumberLine _numberline, Vector3 _screenPosition );
    }
}
