/*
 * Converts between positions and values on the line using parameters given through SetParameters.
 * Each conversion takes an optional nullable origin position, null by default.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
    public interface INumberLinePositionsCalculator 
    {
        double GetNumberLineValueFromPosition( Vector3 _position, double? _originPosition = null );
        double GetLocalAbscissaPositionFromValue( double _value, double? _originPosition = null );
        void SetParameters( INumberLineParametersGetters _parameters );
    }
}
