/*
 * Base class for fraction displays. It holds numerator, denominator and unit, exposes them through
 * the fraction interfaces and calls the virtual Refresh, which subclasses override to redraw.
 * SetFraction raises onFractionChange and redraws only when a value really changes, and Update can
 * also redraw on every frame.
 */
using System;
using UnityEngine;
using valrovia.ViewSystem;
using VALROVIA.FractionTool;


namespace TalreLin.School.Core.Tools.Fraction
{
    public class FractionView : View, IFractionable, IFraction
    {

        [Header("Fraction")]
        [SerializeField] protected int numerator = 1;
        [SerializeField] protected int denominator = 1;

        [SerializeField] protected string unit;
        [SerializeField] protected bool refreshOnUpdate;

        public int Numerator => numerator;
        public int Denominator => denominator;

        public event Action<int, int> onFractionChange;

        public override void Start()
        {
            base.Start();
            // The serialized values equal the current ones, so this call changes nothing and
            // raises no event. The explicit Refresh below draws the first state.
            SetFraction(numerator, denominator, true);
            Refresh();
        }

        void Update()
        {
            if (refreshOnUpdate)
                Refresh();
        }

        /// <summary>
        /// Expects "numerator/denominator", as in "3/4". Parts after a second slash are ignored,
        /// and a missing slash makes v[1] throw.
        /// </summary>
        public void SetFraction(string fraction, string unit) { string[] v = fraction.Split('/'); SetFraction(int.Parse(v[0]), int.Parse(v[1]), unit); }
        public void SetFraction(int numerator, int denominator, bool triggerEvents = true)
        {
            bool changed = this.numerator != numerator || this.denominator != denominator;
            // The event fires before the fields are assigned. Handlers therefore read the old
            // values from Numerator and Denominator and get the new ones as arguments.
            if (changed && triggerEvents && onFractionChange != null)
                onFractionChange(numerator, denominator);

            (this.numerator, this.denominator) = (numerator, denominator);
            
            if(changed)
                Refresh();
        }

        private void SetFraction(int numerator, int denominator, string unit, bool triggerEvents = true)
        {
            // A change of unit alone also counts as a change; it raises the event with the same
            // numbers and redraws.
            bool changed = this.numerator != numerator || this.denominator != denominator || this.unit != unit;
            if (changed && triggerEvents && onFractionChange != null)
                onFractionChange(numerator, denominator);
            if (changed)
            {
                (this.numerator, this.denominator, this.unit) = (numerator, denominator, unit);
                Refresh();
            }
        }

        public float Evaluate()
        {
            // Float division, so 3 over 4 returns 0.75.
            return (float)numerator / (float)denominator;
        }

        protected virtual void Refresh() { }
    }
}
