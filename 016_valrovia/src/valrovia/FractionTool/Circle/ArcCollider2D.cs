using System.Collections.Generic;
using UnityEngine;
namespace VALROVIA.FractionTool.Circle {
    /// <summary>
    /// Provide accurate collider for a slice circle.
    /// </summary>
    [RequireComponent(typeof(PolygonCollider2D))]
    public class ArcCollider2D : MonoBehaviour {
        [SerializeField] private PolygonCollider2D polygonCollider2D;
        [SerializeField] private float rotateAngle = 0f;
        [SerializeField] private float sliceAngle = 360f;
        [SerializeField] private float radius = 1f;
        [SerializeField] private float gradient = 0.1f;

        private void Awake() {
            Reset();
        }
        /// <summary>
        /// Get the number of vertice compute for 1 angle
        /// </summary>
        public float Gradient {
            get { return gradient; }
        }
        /// <summary>
        /// Get the radius of the slice
        /// </summary>
        public float Radius {
            get { return radius; }
        }
        /// <summary>
        /// Get the angle for full slice in degree, it rotate the collider clockwise.
        /// </summary>
        public float RotateAngle {
            get { return rotateAngle; }
        }
        /// <summary>
        /// Get the angle for the slice in degree it goes clockwise
        /// </summary>
        public float SliceAngle {
            get { return sliceAngle; }
        }

        /// <summary>
        /// Set the number of vertice compute for 1 angle
        /// </summary>
        public void SetGradient(float _gradient, bool _refresh = true) {
            gradient = _gradient;
            if (_refresh) { Refresh(); }
        }
        /// <summary>
        /// Set the angle for full slice in degree, it rotate the collider clockwise.
        /// </summary>
        public void SetRotateAngle(float _angleDegree, bool _refresh = true) {
            // The 360.1 modulus keeps a full 360 turn unchanged instead of folding it to 0; 720
            // becomes about 359.9.
            rotateAngle = _angleDegree % 360.1f;
            if (_refresh) { Refresh(); }
        }
        /// <summary>
        /// Set the angle for the slice in degree it goes clockwise
        /// </summary>
        public void SetSliceAngle(float _angleDegree, bool _refresh = true) {
            // Same modulus as the rotation, then clamped so the slice never exceeds one full turn
            // either way.
            sliceAngle = _angleDegree % 360.1f;
            sliceAngle = Mathf.Clamp(sliceAngle, -360, 360);
            if (_refresh) { Refresh(); }
        }
        /// <summary>
        /// Set the radius of the slice
        /// </summary>
        public void SetRadius(float _radius, bool _refresh = true) {
            radius = _radius;
            if (_refresh) { Refresh(); }
        }
        /// <summary>
        /// Set the collider parameters
        /// </summary>
        public void SetParams(float _rotateAngle, float _sliceAngle, float _radius, float _gradient, bool _refresh = true) {
            SetRotateAngle(_rotateAngle, false);
            SetSliceAngle(_sliceAngle, false);
            SetRadius(_radius, false);
            SetGradient(_gradient, false);
            if (_refresh) { Refresh(); }
        }
        private void ComputeArcCollider(float _rotateAngle, float _sliceAngle, float _radius, float _gradient) {
            List<Vector2> listPoint = new List<Vector2>();

            //From 0 to  rotate angle
            listPoint.Add(new Vector2(0, 0));
            listPoint.Add(ComputePointFromAngle(_rotateAngle, _radius));

            //Ensure that the gradient make sense according to slice angle
            int count = Mathf.CeilToInt(Mathf.Abs(_sliceAngle) * _gradient);
            // With count 0 this divides by zero, but the loop below then never runs, so no point
            // uses the result.
            float angleStep = Mathf.Abs(_sliceAngle) / count;
            float angle = 0;

            //Follow the direction of the slice angle
            float sign = Mathf.Sign(_sliceAngle);

            //Compute all vertice we need
            for (int i = 0; i < count; i++) {
                angle = (i * angleStep * sign) + _rotateAngle;
                listPoint.Add(ComputePointFromAngle(angle, _radius));
            }

            // The exact end point is added separately because the loop stops one step short of the
            // slice end.
            angle = _sliceAngle + _rotateAngle;
            listPoint.Add(ComputePointFromAngle(angle, _radius));

            //Assign 
            polygonCollider2D.points = listPoint.ToArray();
        }
        /// <summary>
        /// Refresh this arcMesh with setters
        /// </summary>
        public void Refresh() {
            ComputeArcCollider(rotateAngle, sliceAngle, radius, gradient);
        }
        /// <summary>
        /// Reset all parameters to be a simple point
        /// </summary>
        public void Reset() {
            rotateAngle = 0;
            sliceAngle = 0;
            radius = 1;
            gradient = 0.1f;
            polygonCollider2D.points = new Vector2[0];
        }
        /// <summary>
        /// Angle zero points along +x and angles grow counter-clockwise, scaled by the radius.
        /// </summary>
        private Vector2 ComputePointFromAngle(float _angleDegree, float _radius) {
            Vector2 point = Vector2.zero;
            float cos = 0, sin = 0;
            float angle = _angleDegree * Mathf.Deg2Rad;
            cos = Mathf.Cos(angle);
            sin = Mathf.Sin(angle);
            point.x = cos;
            point.y = sin;
            point *= _radius;
            return point;
        }
    }
}
