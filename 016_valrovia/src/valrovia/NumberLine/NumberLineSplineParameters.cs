/*
 * Serializable set of spline settings: the two endpoints, thickness, line color, background color,
 * background sprite and text alignment. They are stored as protected serialized fields and exposed
 * through INumberLineSplineParameters properties. One constructor sets each value directly; the
 * other copies them from any implementation of the interface. The spline manager uses the copy to
 * give each spline its own instance of an inspector template before modifiers edit it.
 */
using UnityEngine;

namespace VALROVIA.NumberLine
{
    [System.Serializable]
    public class NumberLineSplineParameters : INumberLineSplineParameters
    {
        [SerializeField]
        protected NumberLinePoint from;
        [SerializeField]
        protected NumberLinePoint to;
        [SerializeField]
        protected float splineTickness;
        [SerializeField]
        protected Color splineColor;
        [SerializeField]
        protected Color backgroundColor;
        [SerializeField]
        protected Sprite backgroundSprite;
        [SerializeField]
        protected TMPro.TextAlignmentOptions textAlignment;

        public NumberLinePoint From { 
            get => from;
            set => from = value; }

        public NumberLinePoint To {
            get => to;
            set => to = value; }

        public float SplineTickness {
            get => splineTickness;
            set => splineTickness = value; }

        public Color SplineColor {
            get => splineColor;
            set => splineColor = value; }

        public Color BackgroundColor {
            get => backgroundColor;
            set => backgroundColor = value; }

        public Sprite BackgroundSprite
        {
            get => backgroundSprite;
            set => backgroundSprite = value;
        }

        public TMPro.TextAlignmentOptions TextAlignment { 
            get => textAlignment; 
            set => textAlignment = value; }

        public NumberLineSplineParameters(NumberLinePoint _startPosition, NumberLinePoint _endPosition, float _tickness, Color _splineColor, Color _backgroundColor, Sprite _backgroundSprite, TMPro.TextAlignmentOptions _textAlignment)
        {
            from = _startPosition;
            to = _endPosition;
            splineTickness = _tickness;
            splineColor = _splineColor;
            backgroundColor = _backgroundColor;
            backgroundSprite = _backgroundSprite; 
            textAlignment = _textAlignment;
        }

        /// <summary>
        /// This copies each property's value one by one. A Sprite is a reference type, so the copy
        /// and the source point to the same sprite.
        /// </summary>
        public NumberLineSplineParameters(INumberLineSplineParameters _numberLineSplineParameters)
        {
            from = _numberLineSplineParameters.From;
            to = _numberLineSplineParameters.To;
            splineTickness = _numberLineSplineParameters.SplineTickness;
            splineColor = _numberLineSplineParameters.SplineColor;
            backgroundColor = _numberLineSplineParameters.BackgroundColor;
            backgroundSprite = _numberLineSplineParameters.BackgroundSprite;
            textAlignment = _numberLineSplineParameters.TextAlignment;
        }
    }
}
