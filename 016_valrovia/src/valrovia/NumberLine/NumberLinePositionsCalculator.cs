using System;
using UnityEngine;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// The value v sits at world x = origin + v / 10^tenPower * zoomed step (the graduation i of the current power is at
    /// origin + i * zoomed step); screen positions go through the line camera.
    /// </summary>
    public class NumberLinePositionsCalculator : INumberLinePositionsCalculator
    {
        private readonly Camera lineCamera;
        private INumberLineParametersGetters parameters;

        public NumberLinePositionsCalculator(Camera _lineCamera)
        {
            lineCamera = _lineCamera;
        }

        public void SetParameters(INumberLineParametersGetters _parameters)
        {
            parameters = _parameters;
        }

        public double GetLocalAbscissaPositionFromValue(double _value, double? _originPosition = null)
        {
            return (_originPosition ?? parameters.OriginPosition) + _value / Math.Pow(10, parameters.GradutationTenPower) * parameters.GraduationStepZoomed;
        }

        public double GetNumberLineValueFromPosition(Vector3 _position, double? _originPosition = null)
        {
            double x = lineCamera.ScreenToWorldPoint(_position).x;
            return (x - (_originPosition ?? parameters.OriginPosition)) / parameters.GraduationStepZoomed * Math.Pow(10, parameters.GradutationTenPower);
        }
    }
}
