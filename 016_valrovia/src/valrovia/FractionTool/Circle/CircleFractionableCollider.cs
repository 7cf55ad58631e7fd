/*
 * Keeps a CircleCollider2D radius at 0.475 × the circle's diameter. It updates whenever
 * onDiameterChange fires, and once in Start to catch any change the circle made in its own Awake
 * before this subscription existed.
 */
using UnityEngine;

namespace VALROVIA.FractionTool.Circle {
    public class CircleFractionableCollider : MonoBehaviour {
        [SerializeField] private CircleFractionable circleFractionable;
        [SerializeField] private CircleCollider2D circleCollider;

        private void Awake() {
            circleFractionable.onDiameterChange += RefreshColliderSize;
        }
        private void Start() {
            RefreshColliderSize(circleFractionable.Diameter);
        }
        private void RefreshColliderSize(float _diameter) {
            circleCollider.radius = _diameter * 0.475f;
        }
    }
}
