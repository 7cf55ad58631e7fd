/*
 * Animates one dot: each frame, a Spring2D offset set by drag and click is added to a Perlin-noise
 * wobble and written to dotTransform's local position.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer
{
    public class DotsDisplayerUnit : MonoBehaviour
    {
        #region SERIALIZED_FIELD
        [SerializeField] private SpriteRenderer spriteRenderer;

        [SerializeField] private Transform dotTransform;

        [Header("Spring settings")]
        public float springRadius = 1f;
        public float springStiffness = 500f;
        public float dragSpeedMultiplier = 4f;
        [Range(0, 1f)] public float springDamping = 0.1f;

        [Header("Idle Movement settings")]
        [Range(0.1f, 20f)] public float idleMovementSpeed = 6f;
        [Range(0.01f, 0.3f)] public float idleMovementRadius = 0.1f;

        [Header("Click push away settings")]
        public float pushOnClickRadius = 1f;
        public float clickInteractionDistance = 5f;

        #endregion //SERIALIZED_FIELD
        private Spring2D spring;

        public SpriteRenderer SpriteRenderer { get { return spriteRenderer; } }

        private float randomPerlinX;
        private float randomPerlinY;
        private float idleMovementSpeedVariant;
        /// <summary>
        /// Spring settings are copied here, so inspector changes made after Awake do not reach the
        /// spring. The speed variant lies within 20% of idleMovementSpeed, 4.8 to 7.2 for the
        /// default of 6, so the dots do not wobble in step.
        /// </summary>
        private void Awake()
        {
            this.randomPerlinX = Random.value;
            this.randomPerlinY = Random.value;
            this.spring = new Spring2D();
            this.spring.Stiffness = springStiffness;
            this.spring.Damping = springDamping;
            this.spring.Target = Vector2.zero;
            this.idleMovementSpeedVariant = Random.Range(idleMovementSpeed * .8f, idleMovementSpeed * 1.2f);
        }
        /// <summary>
        /// Sets the spring's current offset directly, away from the click, with a strength that
        /// falls linearly to zero at clickInteractionDistance. With the defaults, a click 2 units
        /// away gives 1 - 0.4 = 0.6 times pushOnClickRadius; the spring then pulls the dot back
        /// toward its target.
        /// </summary>
        public void PushAwayFrom(Vector2 clickWorldPosition)
        {
            Vector2 localClickDirection = (Vector2)transform.position - clickWorldPosition;
            localClickDirection = transform.InverseTransformDirection(localClickDirection);

            float distance = Mathf.Min(localClickDirection.magnitude, clickInteractionDistance) / clickInteractionDistance;
            this.spring.Current = (localClickDirection.normalized * (1 - distance)) * pushOnClickRadius;
        }
        public void SetDragSpeed( Vector2 delta)
        {
            delta = transform.InverseTransformDirection(delta);
            this.spring.Target = delta * dragSpeedMultiplier;
        }

        private void Update()
        {
            // Subtracting 0.5 centres each noise value near zero, and the random seeds give each
            // dot its own path.
            Vector2 idlePosition =  new Vector2(
                                    Mathf.PerlinNoise(randomPerlinX, Time.time * this.idleMovementSpeedVariant + this.randomPerlinX) -.5f,
                                    Mathf.PerlinNoise(Time.time * this.idleMovementSpeedVariant + this.randomPerlinY, randomPerlinY) - .5f
                                ) ;
            this.spring.Update();
            this.dotTransform.localPosition = (this.spring.Current * springRadius) + (idlePosition * idleMovementRadius);
        }
    }
}
