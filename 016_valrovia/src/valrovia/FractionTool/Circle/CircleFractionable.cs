/*
 * A circle that shows a fraction. The denominator is the number of evenly spaced divider lines.
 * The numerator is not stored; it is read back from the part filler's filled angle. SetFraction
 * rebuilds the lines and then refills the filler. SetDiameter rescales the circle sprite, the line
 * lengths and the filler, then raises onDiameterChange. Awake starts every circle at diameter 3,
 * fraction 0/1 and the default sprite.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.FractionTool.Circle {

    public class CircleFractionable : Fractionable {
        [SerializeField] CircleLinePartFiller circleLinePartFiller;
        [SerializeField] SpriteRenderer front;
        [SerializeField] SpriteRenderer back;
        [SerializeField] CircleLine linePrefab;
        [SerializeField] int countSubPart = 1;
        [SerializeField] float diameter = 1f;
        [SerializeField] float subDivTickness = 0.05f;
        /// <summary>
        /// The lines are owned here; every SetPartCount destroys them all and rebuilds them.
        /// </summary>
        [SerializeField] List<CircleLine> circleLines;
        [SerializeField] GameObject rootCircle;
        [SerializeField] GameObject rootLines;
        [SerializeField] Sprite defaultSprite;

        public System.Action<float> onDiameterChange;

        [SerializeField] bool enableMultipleWhole;
        public bool EnableMultipleWhole {
            get { return enableMultipleWhole; }
            set { enableMultipleWhole = value; }
        }

        public Sprite circleSprite {
            get { return front.sprite; }
        }
        public float SubDivTickness {
            get { return subDivTickness; }
        }
        public float Diameter {
            get { return diameter; }
        }
        public CircleLinePartFiller PartFiller {
            get { return circleLinePartFiller; }
        }

        /// <summary>
        /// Never below 1, so the divisions by Denominator in this file and in the filler code
        /// always have a non-zero divisor.
        /// </summary>
        public int CountSubPart {
            get { return Mathf.Max(1, countSubPart); }
        }

        /// <summary>
        /// Derived from the drawn fill, so during a drag it follows the handle before OnEndDrag
        /// commits.
        /// </summary>
        public override int Numerator {
            get {
                return circleLinePartFiller.GetPartFilled();
            }
        }

        public override int Denominator {
            get {
                return CountSubPart;
            }
        }

        private void Awake() {
            SetDiameter(3);
            SetFraction(0, 1);
            SetSprite(defaultSprite);
        }

        public void SetColor(Color _color) {
            front.color = _color;
        }

        /// <summary>
        /// For example, 7/4 gives floor(1.75) = 1 full circle.
        /// </summary>
        public int CountCurrentFullCirle() {
            int count = 0;
            if (Denominator > 0) {
                count = Mathf.FloorToInt((float)Numerator / Denominator);
            }
            return count;
        }

        public void SetDiameter(float _size) {
            rootCircle.transform.localScale = Vector3.one * _size;
            diameter = _size;
            circleLines.ForEach(x => {
                // Each line runs from the centre to the rim, which is half the diameter.
                x.SetLenght(diameter * 0.5f);
            });
            circleLinePartFiller.SetDiameter(Diameter);

            if (onDiameterChange != null) {
                onDiameterChange(diameter);
            }
        }

        /// <summary>
        /// Counts below 1 become 1, for example 0 gives a single line at 0°. Old lines are removed
        /// from the list at once, even though Unity destroys their objects only at the end of the
        /// frame.
        /// </summary>
        public void SetPartCount(int _part) {
            countSubPart = Mathf.Max(1, _part);
            for (int i = 0; i < circleLines.Count; i++) {
                Destroy(circleLines[i].gameObject);
            }
            circleLines.Clear();
            if (countSubPart > 0) {
                float angleStep = 360f / CountSubPart;
                for (int i = 0; i < CountSubPart; i++) {
                    CircleLine go = Instantiate(linePrefab);
                    go.transform.SetParent(rootLines.transform);
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.zero;
                    go.SetLenght(diameter * 0.5f);
                    go.SetTickness(subDivTickness);
                    circleLines.Add(go);
                    // Lines are spaced evenly, for example 4 parts gives 0, 90, 180 and 270
                    // degrees.
                    go.SetAngle(angleStep * i);
                }
            }
        }

        public void SetSubDivTickness(float _tickness) {
            subDivTickness = _tickness;
            circleLines.ForEach(x => {
                x.SetTickness(subDivTickness);
            });
        }

        public void SetSprite(Sprite _sprite) {
            if (_sprite != null) {
                this.front.sprite = _sprite;
            } else {
                front.sprite = defaultSprite;
            }
        }

        public override void SetFraction(int _numerator, int _denominator, bool _event = true) {
            // Runs first, so the clamp and FilledParts below use the new Denominator.
            SetPartCount(_denominator);
            int numerator = Mathf.Max(0, _numerator);
            // Without multiple wholes, the numerator is capped at one circle, for example 5/4
            // becomes 4/4.
            if (!enableMultipleWhole) {
                numerator = Mathf.Clamp(numerator, 0, Denominator);
            }
            circleLinePartFiller.FilledParts(Mathf.Max(0, numerator));
            // Passing _event as false skips the base class change notification.
            if (_event) {
                FractionHasChanged();
            }
        }
    }
}
