/*
 * Owns the number line's parameters and is the one place they change: each setter updates
 * lineParameters, usually through bornParameters, and then raises OnParametersChanged with the new
 * values. In Start it registers with the injected number line and raises the event once, so
 * listeners begin from the initial state; it unregisters on destroy. Origin moves can be animated
 * by a coroutine, and zoom changes keep a chosen value fixed on screen by shifting the origin.
 */
using System;
using System.Collections;
using VALROVIA.Core.Math;
using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace VALROVIA.NumberLine
{
    public class NumberLineController : MonoBehaviour,INumberLineController,INumberLineParameterController, INumberLineParametersGetters, INumberLineParamtersSetters
    {
        [Inject]
        INumberLine numberLine;

        [SerializeField]
        INumberLineParameters lineParameters = new NumberlineParameters();
        [SerializeField]
        NumberLineBornParameters bornParameters = new NumberLineBornParameters();


        private event Action<INumberLineParametersGetters> onParametersChanged;
        /// <summary>
        /// Exposed as a settable delegate, so assigning to it replaces every existing handler
        /// instead of adding one.
        /// </summary>
        public Action<INumberLineParametersGetters> OnParametersChanged { get  => onParametersChanged; set => onParametersChanged = value; }
        public INumberLine NumberLine => numberLine;
        public INumberLineBornParameters NumberLineBornParameters => bornParameters;
        public int GradutationTenPower { get => lineParameters.GradutationTenPower; set => SetGraduationTenPower(value); }
        public double GraduationStep { get => lineParameters.GraduationStep; set => SetGraduationStep(value); }
        public double OriginPosition { get => lineParameters.OriginPosition; set => SetOriginPosition(value); }
        public double LineZoom { get => lineParameters.LineZoom; set => SetLineZoom(value); }
        public double GraduationStepZoomed => lineParameters.GraduationStepZoomed;


        void Start()
        {
            numberLine.RegisterParameterController(this);
            ParametersUpdated();
        }

        void ParametersUpdated()
        {
            onParametersChanged?.Invoke(lineParameters);
        }

        public void SetGraduationStep(double _step)
        {
            lineParameters.SetGraduationStep(_step);
            ParametersUpdated();
        }

        public void SetGraduationTenPower(int _power)
        {
            // The power is applied by bornParameters, which receives lineParameters by reference.
            bornParameters.BornTenPower(_power, ref lineParameters);
            ParametersUpdated();
        }

        Coroutine moveToPositionCoroutine=null;
        public void MoveToPosition(double _targetPos, float _duration = 0.15f)
        {
            // Only one move runs at a time; a new call cancels the previous animation before
            // starting its own.
            StopLastMoveToPosition();
            moveToPositionCoroutine = StartCoroutine(MoveToPositionCoroutine(_targetPos, _duration));
        }

        IEnumerator MoveToPositionCoroutine(double _targetPos, float _duration)
        {
            // Uses exact equality on doubles: a target equal to the current origin ends the move
            // at once and clears the handle.
            if (OriginPosition == _targetPos)
            {
                moveToPositionCoroutine = null;
                yield break;
            }



            IEnumerator moveIterator = NumberLineAnimationUtils.Lerp(
                OriginPosition,
                _targetPos,
                _duration,
                Ease.Linear,
                null);

            while (moveIterator.MoveNext())
            {
                // Only float steps from the lerp iterator are applied as origin positions; any
                // other yielded value is passed on to Unity unchanged.
                if (moveIterator.Current != null && moveIterator.Current is float)
                {
                    float current = (float)moveIterator.Current;
                    bornParameters.BornOriginPosition(current, numberLine.NumberLinePositionsCalculator, ref lineParameters);
                    ParametersUpdated();
                }

                yield return moveIterator.Current;
            }

            moveToPositionCoroutine = null;
        }

        void StopLastMoveToPosition()
        {
            if (moveToPositionCoroutine == null) return;
            StopCoroutine(moveToPositionCoroutine);
            moveToPositionCoroutine = null;
        }

        public void SetOriginPosition(double _originPosition)
        {
            // A direct set stops any running move, which would otherwise overwrite this origin on
            // its next step.
            StopLastMoveToPosition();
            bornParameters.BornOriginPosition(_originPosition, numberLine.NumberLinePositionsCalculator, ref lineParameters);
            ParametersUpdated();
        }

        public void SetZoom(double _zoom, double _zoomOnValue)
        {
            // oldPos and newPos place _zoomOnValue in zoomed-step units before and after the zoom,
            // and shifting the origin by their difference keeps that value at the same spot. With
            // power 0, a zoomed step going from 1 to 2 and value 10, oldPos is 10, newPos is 20
            // and the origin moves by -10. newPos reads GradutationTenPower again after the
            // transition call.
            double oldPos = (lineParameters.GraduationStepZoomed / Math.Pow(10, GradutationTenPower) * _zoomOnValue);
            bornParameters.CalculateTenPowerTransitionFromZoom(_zoom, ref lineParameters);
            double newPos = (lineParameters.GraduationStepZoomed / Math.Pow(10, GradutationTenPower) * _zoomOnValue);
            bornParameters.BornOriginPosition(OriginPosition + (oldPos-newPos), numberLine.NumberLinePositionsCalculator, ref lineParameters);

            ParametersUpdated();
        }

        public void SetZoom(double _zoom, Vector3 _screenPosition)
        {
            double zoomOnValue = numberLine.NumberLinePositionsCalculator.GetNumberLineValueFromPosition(_screenPosition, null);
            SetZoom(_zoom, zoomOnValue);
        }

        public void SetLineZoom(double _zoom)
        {

            // Zooms around the value under the screen center.
            double zoomOnValue = numberLine.NumberLinePositionsCalculator.GetNumberLineValueFromPosition(new Vector3(Screen.width, Screen.height, 0)*0.5f, null);
            SetZoom(_zoom, zoomOnValue);

          
        }




    

        private void OnDestroy()
        {
            if (numberLine != null)
            {
                numberLine.UnRegisterParameterController(this);
            }
        }
    }
}
