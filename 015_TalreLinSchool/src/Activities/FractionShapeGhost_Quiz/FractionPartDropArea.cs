/*
 * Acts as a drop target that shows a target fraction as a circle slice, drawn by a solid and a
 * dotted CirclePart. When an object carrying a CirclePartFraction is dropped, DropedInArea
 * compares its value with the target and moves it onto the area. FitInArea then rotates it into
 * place while the listed input controllers are unselected. Afterwards onCirclePartDroped reports
 * the piece and the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;
using VALROVIA.FractionTool;
using VALROVIA.FractionTool.Circle;
using VALROVIA.InputEventSystem;
using Zenject;
using TalreLin.School.Utilities;

namespace TalreLin.School.Activities.FractionShapeGhost_Quiz
{
    public class FractionPartDropArea : InputEventCollider2DDropArea, IFractionable, IFraction
    {
        [InjectOptional]
        IInputEventSystem inputEventSystem;

        [SerializeField]
        float diameter = 5;
        [SerializeField]
        CirclePart circlePart = null;
        [SerializeField]
        CirclePart circlePartDotted = null;

        /// <summary>
        /// These handlers are unselected during the fit animation and selected again afterwards;
        /// with an empty list, none are touched.
        /// </summary>
        public List<InputEventControllerMono> inputControllers = new List<InputEventControllerMono>();


        public CirclePart CirclePart { get => circlePart; }
        int numerator = 0;
        public int Numerator { get => numerator; }

        int denominator = 0;
        public int Denominator { get => denominator; }


        public event Action<int, int> onFractionChange;
        public event Action<CirclePartFraction, bool> onCirclePartDroped;

        public void SetDiameter(float _diameter)
        {
            diameter = _diameter;
            circlePart.SetDiameter(diameter);
            circlePartDotted.SetDiameter(diameter);
        }

        /// <summary>
        /// The denominator is kept at least 1 and the numerator is clamped to [0, denominator]. For
        /// 1/3 the angle is 120, so both parts get 30 and 120; 5/4 is clamped to 4/4, giving 360.
        /// </summary>
        public void SetFraction(int _numerator, int _denominator, bool _event = true)
        {
            denominator = Mathf.Max(1, _denominator);
            numerator = Mathf.Clamp(_numerator, 0, denominator);

            float angle = 360.0f / (float)denominator * (float)numerator;
            circlePart.SetParams(angle - 90, angle, diameter);
            circlePartDotted.SetParams(angle - 90, angle, diameter);

            // Passing _event false updates the drawing without raising onFractionChange.
            if (_event && onFractionChange != null)
                onFractionChange(numerator, denominator);
        }

        protected override void DropedInArea(IInputEventController _eventHandler, GameObject _gameobjectDroped)
        {
            CirclePartFraction circlePartFraction = _gameobjectDroped.GetComponentRecu<CirclePartFraction>();
            if (circlePartFraction != null)
            {
                // Both values are decimal quotients, so 2/6 and 1/3 round to the same decimal and
                // an equivalent piece counts as correct.
                decimal fractionCircle = (decimal)circlePartFraction.Numerator / (decimal)circlePartFraction.Denominator;
                decimal fractionTarget = (decimal)Numerator / (decimal)Denominator;
                bool correct = fractionCircle == fractionTarget;

                // The piece is moved to the area's position, at z 0, whether it is correct or not.
                Vector3 posTarget = transform.position;
                posTarget.z = 0;
                circlePartFraction.transform.position = posTarget;

                StartCoroutine(FitInArea(circlePartFraction, correct));
            }
        }


        IEnumerator FitInArea(CirclePartFraction _circlePartDroped, bool _correct)
        {
            if (inputEventSystem != null)
            {
                // Input is unselected only when an input system was injected.
                inputControllers.ForEach(x => inputEventSystem.UnselectInputHandler(x));
            }

            yield return _circlePartDroped.transform.Scale(1, 0.5f, 0.75f);
            float fromAngle = _circlePartDroped.CirclePart.RotateAngle;
            // Half the difference between the two slice angles is subtracted from the target
            // rotation to give the piece's final angle.
            float angleOffset = Mathf.Abs(_circlePartDroped.CirclePart.SliceAngle - circlePart.SliceAngle) * 0.5f;
            float toAngle = circlePart.RotateAngle - angleOffset;
            // The time argument grows with the rotation gap: a 40° gap gives 0.6, and any gap of
            // about 67° or more is capped at 1.
            float t = System.Math.Min(Mathf.Abs(fromAngle - circlePart.RotateAngle) * 0.015f, 1);
            IEnumerator iterator = AnimationUtils.Lerp(fromAngle, toAngle, t, Ease.Linear, null);
            // The Lerp iterator is stepped by hand so that each float it yields is applied as the
            // piece's rotation; every yielded value is passed on as well.
            while (iterator.MoveNext())
            {
                if (iterator.Current is float)
                {
                    float angle = (float)iterator.Current;
                    _circlePartDroped.CirclePart.SetRotateAngle(angle);
                }
                yield return iterator.Current;
            }

            yield return _circlePartDroped.transform.Scale(0.5f, 1f, 0.75f, Ease.Linear);

            if (inputEventSystem != null)
            {
                inputControllers.ForEach(x => inputEventSystem.SelectInputHandler(x));
            }

            // The result computed at drop time is reported only after the whole animation has
            // finished.
            if (onCirclePartDroped != null)
            {
                onCirclePartDroped(_circlePartDroped, _correct);
            }
        }

    }
}
