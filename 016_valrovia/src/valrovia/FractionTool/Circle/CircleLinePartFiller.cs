/*
 * Draws the filled amount as a stack of CircleParts. Every part except the last is a full 360°
 * disc, and the last (currentPart) shows the remaining slice. Parts alternate between colorA and
 * colorB. GetPartFilled turns the stack and the slice angle back into a numerator, and FilledParts
 * does the reverse. SetPartAngle raises onValueChange unless it is told not to.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.FractionTool.Circle {
    public class CircleLinePartFiller : MonoBehaviour {
        public System.Action<CircleLinePartFiller> onValueChange;
        public System.Action<CircleLinePartFiller> onDiameterChange;

        [SerializeField] List<CirclePart> circleParts = new List<CirclePart>();
        [SerializeField] CircleFractionable fractionable;
        [SerializeField] Color colorA = Color.white;
        [SerializeField] Color colorB = Color.white;
        [SerializeField] CirclePart circlePartPrefab;
        [SerializeField] GameObject rootCirclePart;
        [SerializeField] CirclePart currentPart;

        [SerializeField] protected float angleDegree;


        [SerializeField] float diameter = 1;

        /// <summary>
        /// With multiple wholes, this matches the colour RefreshCirclesParts gives the last part:
        /// an odd count puts it at an even index, which is colorA.
        /// </summary>
        public Color CurrentColor {
            get {
                var currentColor = colorA;
                if (fractionable.EnableMultipleWhole) {
                    currentColor = circleParts.Count % 2 != 0 ? colorA : colorB;
                }
                return currentColor;
            }
        }

        public Fractionable Fractionable {
            get { return fractionable; }
        }

        public float AngleDegree {
            get { return angleDegree; }
        }

        public float Diameter {
            get { return diameter; }
        }

        public void SetColors(Color _colorA, Color _colorB) {
            colorA = _colorA;
            colorB = _colorB;
        }

        /// <summary>
        /// Every part but the partial one counts as a full circle; an empty stack gives 0.
        /// </summary>
        public int GetFullCircles() {
            return Mathf.Max(0, circleParts.Count - 1);
        }

        public void SetFractionable(CircleFractionable _fractionable) {
            fractionable = _fractionable;
        }

        public void SetDiameter(float _diameter) {
            diameter = _diameter;
            RefreshCirclesParts(diameter);
            if (onDiameterChange != null)
            {
                onDiameterChange(this);
            }
        }

        public void SetPartAngle(float _angleDegree, bool _event = true) {

            angleDegree = _angleDegree;

            // The first part is created lazily when no part exists yet.
            if (currentPart == null) {
                currentPart = GetNewCirclePart();
            }
            currentPart.SetSliceAngle(angleDegree);

            if (_event && onValueChange != null) {
                onValueChange(this);
            }
        }

        CirclePart GetNewCirclePart() {
            CirclePart circlePart = Instantiate(circlePartPrefab);
            circlePart.transform.SetParent(rootCirclePart.transform);
            circlePart.transform.localScale = Vector3.one;
            circlePart.transform.localPosition = Vector3.zero;
            circlePart.SetDiameter(diameter);
            circlePart.SetColor(Color.red);
            circlePart.SetRotateAngle(-90f);
            circleParts.Add(circlePart);
            return circlePart;
        }

        public void AddCirclePart() {
            currentPart = GetNewCirclePart();
            // RefreshCirclesParts then sets every part's alpha to 0.5, this one included.
            currentPart.SetAlpha(circleParts.Count * 0.1f);
            RefreshCirclesParts(diameter);
        }

        public void RemoveCirclePart() {
            // At least one part is always kept. The previous part, already drawn at 360°, becomes
            // current.
            if (circleParts.Count > 1) {
                circleParts.Remove(currentPart);
                Destroy(currentPart.gameObject);
                currentPart = circleParts[circleParts.Count - 1];
            }
        }

        private void RefreshCirclesParts(float _diameter) {
            for (int i = 0; i < circleParts.Count; i++) {
                Color col = i % 2 == 0 ? colorA : colorB;
                circleParts[i].SetDiameter(_diameter);
                circleParts[i].SetAlpha(0.5f);
                circleParts[i].SetColor(col);
                // The last part keeps its own slice angle.
                if (i < circleParts.Count - 1) {
                    circleParts[i].SetSliceAngle(360f);
                }
            }
        }

        /// <summary>
        /// Example: 4 parts, angle -270 and two stacked parts give a = 270 and step 90, so 3 + 1 ×
        /// 4 = 7.
        /// </summary>
        public int GetPartFilled() {
            int denominator = fractionable.Denominator;
            float angleStep = 0f;
            float a = AngleDegree;
            if (a > 0)
                a = a - 360;

            a = Mathf.Abs(a);
            angleStep = 360f / denominator;

            return Mathf.RoundToInt(a / angleStep) + GetFullCircles() * fractionable.Denominator;
        }

        public void FilledParts(int _parts) {

            Reset();

            int denominator = fractionable.Denominator;
            // Example: 7 of 4 gives fullA = 630 and fc = 1, so one full part is added, then the
            // final part is added with restA = 270. For 4 of 4, restA is 0, which leaves an empty
            // last part that GetPartFilled still reads back as 4.
            float fullA = 360f / denominator * _parts;
            int fc = Mathf.FloorToInt(fullA / 360);
            for (int i = 0; i < fc; i++) {
                AddCirclePart();
            }
            float restA = fullA % 360;
            AddCirclePart();
            // This call raises onValueChange, which makes the filler drag handler snap its handle
            // to the new fill.
            SetPartAngle(-restA);
        }

        /// <summary>
        /// Clears the list and currentPart at once so the next SetPartAngle or AddCirclePart starts
        /// a new stack, even though Unity destroys the objects only at the end of the frame.
        /// </summary>
        public void Reset() {
            for (int i = 0; i < circleParts.Count; i++) {
                Destroy(circleParts[i].gameObject);
            }
            circleParts.Clear();
            currentPart = null;
        }
    }
}
