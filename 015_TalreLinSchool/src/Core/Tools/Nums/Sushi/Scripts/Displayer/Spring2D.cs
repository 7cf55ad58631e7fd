/*
 * Frame-based damped spring that moves Current toward Target; the caller drives it by calling
 * Update once per frame.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    [System.Serializable]
    public class Spring2D
    {
        public float Stiffness = 100;
        [Range(0.0f, 1.0f)]
        public float Damping = 0.01f;
        public Vector2 Current = Vector2.zero;
        public Vector2 Target = Vector2.zero;
        public Vector2 Velocity = Vector2.zero;

        public void Update()
        {
            // The force works out to (Target - Current) × Stiffness. At zero distance the division
            // gives NaN, so a tiny force replaces it.
            Vector2 force = Target - Current;
            float distance = force.magnitude;
            float forceMag = distance * Stiffness;
            Vector2 finalForce = (force / distance) * forceMag;
            if (distance == 0) finalForce = new Vector2(Mathf.Epsilon, 0f);

            this.Velocity = this.Velocity + finalForce * Time.deltaTime;
            // Raising 1 - Damping to the power of 60 × frame time keeps the decay per second
            // roughly independent of frame rate. With Damping 0.1, velocity keeps 0.9 of itself
            // per frame at 60 fps and 0.81 at 30 fps.
            float d = 1.0f - this.Damping;
            this.Velocity = this.Velocity * Mathf.Pow(d, 60.0f * Time.smoothDeltaTime);
            this.Current = this.Current + this.Velocity * Time.deltaTime;
            // Each axis of the offset is kept within -1 to 1.
            this.Current.x = Mathf.Clamp(this.Current.x, -1, 1);
            this.Current.y = Mathf.Clamp(this.Current.y, -1, 1);
        }
    }
}
