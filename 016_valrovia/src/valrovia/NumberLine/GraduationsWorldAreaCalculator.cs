/*
 * Finds which integer graduation indices fall inside the horizontal world span seen by an
 * orthographic camera. Each call first refreshes the span from the camera. Point k sits at
 * OriginPosition + k × GraduationStepZoomed, and every visible k is appended to the caller's list
 * with the line's current ten power. AreaContainPointPosition uses the span cached by the last
 * GetScreenGraduations call, so it is only meaningful after one.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.NumberLine
{

    public class GraduationsWorldAreaCalculator : IGraduationsCalculator
    {
        #region Fields
        private Camera lineCamera;
        /// <summary>
        /// World x bounds set by CalculCameraBounds at the start of each GetScreenGraduations call.
        /// </summary>
        private float xMin;
        private float xMax;
        #endregion

        #region Constructors
        public GraduationsWorldAreaCalculator(Camera _lineCamera)
        {
            this.lineCamera = _lineCamera;
        }
        #endregion

        #region Public Methods
        public void GetScreenGraduations(INumberLineParametersGetters _lineParameters, ref List<NumberLinePoint> _graduationsInfo)
        {
            CalculCameraBounds(out xMin, out xMax);
            double originPosition = _lineParameters.OriginPosition;
            int graduationTenPower = _lineParameters.GradutationTenPower;
            double zoomedGraduationStep = _lineParameters.GraduationStepZoomed;
            double cursor = originPosition;

            int graduationIndex = 0;
            // When the origin is visible, adds 0, then walks right with positive indices, then
            // left with negative ones. Each walk stops at the first point outside the span, so the
            // list comes out as 0, 1, 2, …, -1, -2, ….
            if (AreaContainPointPosition(originPosition))
            {
                _graduationsInfo.Add(new NumberLinePoint(0, graduationTenPower));
                graduationIndex = 1;
                cursor = originPosition + zoomedGraduationStep * graduationIndex;
                while (AreaContainPointPosition(cursor))
                {
                    _graduationsInfo.Add(new NumberLinePoint(graduationIndex, graduationTenPower));
                    graduationIndex++;
                    cursor = originPosition + zoomedGraduationStep * graduationIndex;
                }

                graduationIndex = -1;
                cursor = originPosition + zoomedGraduationStep * graduationIndex;
                while (AreaContainPointPosition(cursor))
                {
                    _graduationsInfo.Add(new NumberLinePoint(graduationIndex, graduationTenPower));
                    graduationIndex--;
                    cursor = originPosition + zoomedGraduationStep * graduationIndex;
                }

            }
            else if (originPosition > 0)
            {
                // Origin outside the span at a positive position: the start index is
                // -(floor((origin - xMax) / step) + 1), and indices then decrease. Example: origin
                // 12, xMax 5, step 2 gives floor(3.5) + 1 = 4, so index -4 lands at 4, just below
                // 5.
                graduationIndex = -((int)System.Math.Floor((originPosition - xMax) / zoomedGraduationStep) + 1);
                cursor = originPosition + zoomedGraduationStep * graduationIndex;
                while (AreaContainPointPosition(cursor))
                {
                    _graduationsInfo.Add(new NumberLinePoint(graduationIndex, graduationTenPower));
                    graduationIndex--;
                    cursor = originPosition + zoomedGraduationStep * graduationIndex;
                }
            }
            else if (originPosition < 0)
            {
                // Negative origin outside the span: the start index is floor(|origin - xMin| /
                // step) + 1, and indices then increase. Example: origin -10, xMin -3, step 2 gives
                // 4, so the point is at -2, just above -3. An invisible origin at exactly 0
                // matches neither branch and adds nothing.
                graduationIndex = (int)System.Math.Floor(System.Math.Abs(originPosition - xMin) / zoomedGraduationStep) + 1;
                cursor = originPosition + zoomedGraduationStep * graduationIndex;
                while (AreaContainPointPosition(cursor))
                {
                    _graduationsInfo.Add(new NumberLinePoint(graduationIndex, graduationTenPower));
                    graduationIndex++;
                    cursor = originPosition + zoomedGraduationStep * graduationIndex;
                }
            }
        }
        /// <summary>
        /// Both bounds are exclusive, so a point exactly on an edge counts as outside.
        /// </summary>
        public bool AreaContainPointPosition(double _pointPosition) { return _pointPosition > xMin && _pointPosition < xMax; }
        #endregion

        #region Private Methods
        private void CalculCameraBounds(out float _xMin, out float _xMax)
        {
            // orthographicSize is half the view height; multiplying by aspect gives half the
            // width, so the span is centred on the camera's x.
            var areaWidth = lineCamera.orthographicSize * lineCamera.aspect;
            _xMin = lineCamera.transform.position.x - areaWidth;
            _xMax = lineCamera.transform.position.x + areaWidth;
        }
        #endregion
    }
}
