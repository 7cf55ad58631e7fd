/*
 * Holds the look of number line graduations as serialized values: mark height, thickness, color
 * and alpha, plus label alpha and size. Each value can be read through a property and written one
 * at a time or all at once. The graduations displayer keeps an initial and a current instance and
 * copies the first into the second at startup.
 */
using UnityEngine;
using System;

namespace VALROVIA.NumberLine
{
    [Serializable]
    public class GraduationDisplayerParameters : IGraduationDisplayerParameters
    {

        /// <summary>
        /// Defaults are 1 for each numeric value and white for the color; the setters store values
        /// as given, with no clamping.
        /// </summary>
        [SerializeField]
        protected float graduationsHeight = 1;
        [SerializeField]
        protected float graduationsThickness = 1;
        [SerializeField]
        protected Color graduationsColor = Color.white;
        [SerializeField]
        protected float graduationsAlpha = 1;

        [SerializeField]
        protected float graduationsTextAlpha = 1;
        [SerializeField]
        protected float graduationsTextSize = 1;

        public float GraduationsHeight => graduationsHeight;
        public float GraduationsThickness => graduationsThickness;
        public Color GraduationsColor => graduationsColor;
        public float GraduationsAlpha => graduationsAlpha;
        public float GraduationsTextAlpha => graduationsTextAlpha;
        public float GraduationsTextSize => graduationsTextSize;

        public void SetGraduationsAlpha(float _alpha)
        {
            graduationsAlpha = _alpha;
        }

        public void SetGraduationsColor(Color _color)
        {
            graduationsColor = _color;
        }

        public void SetGraduationsHeight(float _heigh)
        {
            graduationsHeight = _heigh;
        }

        public void SetGraduationsTextAlpha(float _alpha)
        {
            graduationsTextAlpha = _alpha;
        }

        public void SetGraduationsThickness(float _thickness)
        {
            graduationsThickness = _thickness;
        }

        public void SetGraduationsTextSize(float _size)
        {
            graduationsTextSize = _size;
        }

        /// <summary>
        /// Copies all six values from any getter source, so this instance holds its own copy; later
        /// changes to the source do not reach it.
        /// </summary>
        public void SetParameters(IGraduationDisplayerParametersGetters _parameters)
        {
            graduationsHeight = _parameters.GraduationsHeight;
            graduationsThickness = _parameters.GraduationsThickness;
            graduationsColor = _parameters.GraduationsColor;
            graduationsAlpha = _parameters.GraduationsAlpha;
            graduationsTextAlpha = _parameters.GraduationsTextAlpha;
            graduationsTextSize = _parameters.GraduationsTextSize;

        }
    }
}
