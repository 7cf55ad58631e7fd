/*
 * Applies the assigned CircleFractionConfig to the circle, either in Start when configureOnStart
 * is set or on demand through ConfigureCircle. With no config assigned, nothing changes. Running
 * in Start lets the preset replace the defaults that CircleFractionable sets in its Awake.
 */
using UnityEngine;

namespace VALROVIA.FractionTool.Circle {
    public class CircleFractionConfigurator : MonoBehaviour {
        [SerializeField] CircleFractionable circleFractionable;
        [SerializeField] bool configureOnStart = true;

        public CircleFractionConfig circleConfig;

        public void ConfigureCircle() {
            if (circleConfig != null) {
                circleConfig.Configure(circleFractionable);
            }
        }

        private void Start() {
            if (configureOnStart) {
                ConfigureCircle();
            }
        }
    }
}
