/*
 * A preset asset holding a circle's look (diameter, sprite, subdivision thickness, colours) and
 * its starting fraction, which Configure pushes onto a CircleFractionable.
 */
using UnityEngine;

namespace VALROVIA.FractionTool.Circle {
    [CreateAssetMenu(fileName = "CircleFractionConfig", menuName = "Fraction/CircleConfig")]
    public class CircleFractionConfig : ScriptableObject {
        [SerializeField] private float circleDiameter = 1f;
        [SerializeField] private float subdivisionTickness = 0.1f;
        [SerializeField] private Color circleColor = Color.white;
        [SerializeField] private Sprite circleSprite;
        /// <summary>
        /// The multiple-whole flag and the fraction have no getters; they reach a circle only
        /// through Configure.
        /// </summary>
        [SerializeField] bool enableMultiplewhole = false;
        [SerializeField] int numerator = 0;
        [SerializeField] int denominator = 1;
        /// <summary>
        /// The two filler colours alternate across the stacked whole-circle parts.
        /// </summary>
        [SerializeField] Color fillerColor1 = Color.white;
        [SerializeField] Color fillerColor2 = Color.white;

        public float CircleDiameter {
            get { return circleDiameter; }
        }
        public float SubdivisionTickness {
            get { return subdivisionTickness; }
        }
        public Color CircleColor {
            get { return circleColor; }
        }
        public Sprite CircleSprite {
            get { return circleSprite; }
        }
        public int Numerator {
            get { return numerator; }
        }
        public int Denominator {
            get { return denominator; }
        }


        /// <summary>
        /// The multiple-whole flag is set before the fraction, so a numerator above the denominator
        /// is kept when the preset enables multiple wholes.
        /// </summary>
        public void Configure(CircleFractionable _circle) {
            // A null circle is ignored without error.
            if (_circle != null) {
                _circle.SetDiameter(circleDiameter);
                _circle.SetSprite(circleSprite);
                // Thickness and diameter are set before SetFraction, so the divider lines it
                // rebuilds are created with these values.
                _circle.SetSubDivTickness(subdivisionTickness);
                _circle.SetColor(circleColor);
                _circle.EnableMultipleWhole = enableMultiplewhole;
                _circle.SetFraction(numerator, denominator);
                // This only stores the colours. Parts that SetFraction has already built keep
                // their earlier colours until the filler next runs RefreshCirclesParts, when a
                // diameter change or an added part triggers it.
                _circle.PartFiller.SetColors(fillerColor1, fillerColor2); 
            }
        }

    }
}
