/*
 * Abstract base for scene objects whose fraction can be both read and written, with a change event
 * that subclasses raise.
 */
using System;
using UnityEngine;

namespace VALROVIA.FractionTool
{
    public abstract class Fractionable : MonoBehaviour,IFractionable,IFraction
    {
        public event Action<int, int> onFractionChange;

        public abstract int Numerator { get; }
        public abstract int Denominator { get; }

        public abstract void SetFraction(int _numerator, int _denominator,bool _event = true);

        /// <summary>
        /// The event reads Numerator and Denominator back, so call this only after the new values
        /// are stored.
        /// </summary>
        protected void FractionHasChanged()
        {
            if (onFractionChange != null)
                onFractionChange.Invoke(Numerator, Denominator);
        }
    }
}
