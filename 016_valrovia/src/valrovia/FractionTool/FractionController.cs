/*
 * Links a scene object that holds a fraction to a view: edits from the view are passed to the
 * object, and the view is redrawn whenever the object reports a change. SetFractionable is the
 * only place the target changes. It unsubscribes from the old target, subscribes to the new one,
 * and shows the increment controls only if the target can also be written. Awake binds the target
 * set in the inspector, and Update unbinds a target once it has been destroyed.
 */
using System;
using UnityEngine;


namespace VALROVIA.FractionTool
{
    public class FractionController : MonoBehaviour ,IFractionbaleController
    {
        [SerializeField]
        private IFraction fractionablePart;
        public IFraction Fractionable { get => fractionablePart; }
        [SerializeField]
        private IFractionable fractionable;
        [SerializeField]
        private FractionControllerView fractionControllerView;


        public bool linked = false;
        private void Awake()
        {
            SetFractionable(fractionablePart);
        }
        public void SetFractionable(IFraction _fractionable)
        {
            fractionControllerView.EnableIncrementView(false);
            // Unsubscribe before replacing the target so the old object stops calling
            // FractionChange.
            if(fractionablePart!=null)
            fractionablePart.onFractionChange -= FractionChange;

            fractionable = null;
            fractionablePart = _fractionable;

            // Only MonoBehaviour targets are linked, because Update uses Unity's null comparison
            // to notice that a target was destroyed.
            if (_fractionable != null && _fractionable is MonoBehaviour)
            {
                linked = true;
                fractionablePart.onFractionChange += FractionChange;

                if (fractionablePart is IFractionable)
                {
                    fractionable = fractionablePart as IFractionable;
                    fractionControllerView.EnableIncrementView(true);
                }
                else
                {

                    fractionable = null;
                }
            }
            else
            {
                linked = false;

            }
            RefreshView();
        }
        private void FractionChange(int _numerator, int _denominator)
        {
            RefreshView();
        }
        public void RefreshView()
        {
            if (fractionControllerView != null)
            {
                fractionControllerView.RefreshView(fractionablePart);

            }
        }





        public void SetNumerator(int _numerator)
        {
            
            // The denominator is read back from the target so only the numerator changes. Without
            // a writable target, the view is still redrawn, which discards the typed value.
            if(fractionable!=null)
            fractionable.SetFraction(_numerator, fractionablePart.Denominator);
            RefreshView();
        }
        public void SetDenominator(int _denominator)
        {
            if (fractionable != null)
                fractionable.SetFraction(fractionablePart.Numerator,_denominator);
            RefreshView();
        }
        public void IncrementNumerator(int _increment)
        {
            // Example: a numerator of 3 with an increment of -1 is sent through SetNumerator as 2.
            if (fractionable != null)
                SetNumerator(fractionable.Numerator+_increment);
        }

        public void IncrementDenominator(int _increment)
        {
            if (fractionable != null)
                SetDenominator(fractionable.Denominator+_increment);
        }

        private void Update()
        {
            if (linked)
            {

                // A destroyed Unity object compares equal to null even though the reference is
                // still set.
                if (fractionablePart.Equals(null))
                {
                    SetFractionable(null);
                }
            }
        }
    }
}
