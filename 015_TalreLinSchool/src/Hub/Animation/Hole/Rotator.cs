/*
 * Swings the object's local z rotation between rotationMin and rotationMax, each leg lasting
 * duration seconds. The first Update starts from the current z angle toward rotationMax. When a
 * leg ends, elapsed resets and direction decides the endpoints of the next leg.
 */
using UnityEngine;

namespace TalreLin.School.Hub.Animation.Hole {
    public class Rotator : MonoBehaviour {
        public float duration;
        public float rotationMin;
        public float rotationMax;
        
        private int direction;
        private float elapsed;
        private float origin;
        private float target;
        private Vector3 eulerAngles;

        public void Start() {
            eulerAngles = this.transform.localEulerAngles;
        }

        public void Update() {
            // Direction is 0 only before the first leg, which starts from the angle read in Start.
            if (direction == 0) {
                origin = eulerAngles.z;
                target = this.rotationMax;
                direction = 1;
            }

            elapsed += Time.deltaTime;
            // On the last frame elapsed / duration can exceed 1; Lerp clamps t to 1, so the angle
            // lands exactly on target.
            eulerAngles.Set(eulerAngles.x, eulerAngles.y, Mathf.Lerp(origin, target, elapsed / duration));
            this.transform.localEulerAngles = eulerAngles;
            
            if (elapsed > duration) {
                elapsed = 0;
                // Direction 1 makes the next leg run from min to max and sets -1; direction -1
                // makes it run from max to min and sets 1.
                if (direction == 1) {
                    origin = rotationMin;
                    target = rotationMax;
                    direction = -1;
                } else if (direction == -1) {
                    origin = rotationMax;
                    target = rotationMin;
                    direction = 1;
                }
            }
        }
    }
}
