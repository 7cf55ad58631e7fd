using UnityEngine;
using Zenject;

namespace VALROVIA.NumberLine
{
    /// <summary>
    /// Base class for components that apply parameters to a spline.
    /// </summary>
    public abstract class NumberLineSplineParametersApplier : MonoBehaviour, INumberLineSplineParametersApplier
    {
        public abstract void ApplyParameters(INumberLineSplineParameters _parameters, NumberLineSpline _spline);
    }
}
