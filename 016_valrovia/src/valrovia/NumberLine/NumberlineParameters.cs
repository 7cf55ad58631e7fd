/*
 * Stores the number line's ten power, graduation step, origin and zoom as serialized fields. The
 * public properties read the fields and route writes through the matching Set methods, while the
 * zoomed step is derived from the step and the zoom.
 */
using System;
using UnityEngine;

namespace VALROVIA.NumberLine
{
    [Serializable]
    public class NumberlineParameters : INumberLineParameters
    {
        public int GradutationTenPower { get => gradutationTenPower; set => SetGraduationTenPower(value); }
        public double GraduationStep { get => graduationStep; set => SetGraduationStep(value); }
        public double OriginPosition { get => originPosition; set => SetOriginPosition(value); }
        public double LineZoom { get => lineZoom; set => SetLineZoom(value); }
        public double GraduationStepZoomed => GetGraduationStepZoomed();

        [SerializeField] private int gradutationTenPower = default;
        [SerializeField] private double graduationStep = 3.0D;
        [SerializeField] private double originPosition = default;
        [SerializeField] private double lineZoom = default;
        
        public void SetGraduationTenPower(int _tenPower)
        {
            this.gradutationTenPower = _tenPower;
        }

        public void SetGraduationStep(double _graduationStep)
        {
            this.graduationStep = _graduationStep;
        }

        public void SetOriginPosition(double _originPosition)
        {
            this.originPosition = _originPosition;
        }

        public void SetLineZoom(double _lineZoom)
        {
            this.lineZoom = _lineZoom;
        }

        /// <summary>
        /// Each zoom unit adds 91% of the base step: step 3 with zoom 1 gives 3 + 3 × 0.91 × 1 =
        /// 5.73, zoom 0 leaves 3, and a negative zoom shrinks the step.
        /// </summary>
        private double GetGraduationStepZoomed()
        {
            var zoomStepFactor = 0.91f;
            return graduationStep + (graduationStep * zoomStepFactor * lineZoom);
        }

        /// <summary>
        /// Copies all four values at once from any getters source, writing the fields directly.
        /// </summary>
        public void SetParameters(INumberLineParametersGetters _parameters)
        {
            this.gradutationTenPower = _parameters.GradutationTenPower;
            this.graduationStep = _parameters.GraduationStep;
            this.originPosition = _parameters.OriginPosition;
            this.lineZoom = _parameters.LineZoom;
        }
    }
}
