/*
 * Base for converting a screen position into a snapped number line point. Born parameters and the
 * strategy mode are pushed in from outside, and the origin is set when a creator initializes.
 */
using UnityEngine;

namespace VALROVIA.NumberLine.Strategy.Snap
{
    public abstract class SnapRuler : MonoBehaviour, ISnapRuler
    {
        /// <summary>
        /// Set by SnapRulerManager in Start; subclasses read it to bound and round points.
        /// </summary>
        protected INumberLineBornParameters bornParameters = null;
        /// <summary>
        /// Updated on every strategy mode change; until the first change it keeps its default
        /// value.
        /// </summary>
        protected StrategyMode snapMode;

        protected NumberLinePoint originPoint = null;
        public NumberLinePoint OriginPoint { get { return originPoint; } }

        public abstract NumberLinePoint GetSnapValue(INumberLine _numberline, Vector3 _screenPosition);

        public void SetBornParameters(INumberLineBornParameters parameters)
        {
            bornParameters = parameters;
        }

        public void SetSnapMode(StrategyMode mode)
        {
            snapMode = mode;
        }
        /// <summary>
        /// Virtual so subclasses can react to a new origin.
        /// </summary>
        public virtual void SetOriginPoint(INumberLine _numberline, NumberLinePoint _originPoint)
        {
            this.originPoint = _originPoint;
        }
    }
}
