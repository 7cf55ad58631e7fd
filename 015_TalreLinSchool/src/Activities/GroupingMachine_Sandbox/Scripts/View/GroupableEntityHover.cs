/*
 * Makes one groupable entity float above its platform. Each LateUpdate, unless the entity is
 * dragged, it adds a Perlin-noise wobble to the grid slot in GridFormationOffset and keeps the
 * result above the platform's HoverLowerLimit. It then moves the entity there. GroupingPlatform
 * adds this component, sets Platform and Entity, and recomputes the offset whenever its entities
 * change.
 */
namespace TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.View
{
    using TalreLin.School.Activities.GroupingMachine_Sandbox.Scripts.Entity;
    using UnityEngine;

    public class GroupableEntityHover : MonoBehaviour
    {
        private GroupingPlatform platform;
        private GroupableEntity entity;

        private float randomPerlinX;
        private float randomPerlinY;
        private Vector2 gridFormationOffset = Vector2.zero;

        public Vector2 movementRange = new Vector2(0.05f, 0.12f);
        public float hoverSpeed = 0.4f;
        public float lerpSpeed = 10f;

        public GroupingPlatform Platform
        {
            get
            {
                return platform;
            }

            set
            {
                platform = value;
            }
        }

        public GroupableEntity Entity
        {
            get
            {
                return entity;
            }

            set
            {
                entity = value;
            }
        }

        public Vector2 GridFormationOffset
        {
            get
            {
                return gridFormationOffset;
            }

            set
            {
                gridFormationOffset = value;
            }
        }

        private void Awake()
        {
            // Random seeds give each entity its own noise path, so neighbours do not bob in step.
            randomPerlinX = Random.value;
            randomPerlinY = Random.value;
            // Scales with the camera's orthographic size: the default (0.05, 0.12) becomes (0.25,
            // 0.6) at size 5.
            movementRange *= Camera.main.orthographicSize;
        }


        private void LateUpdate()
        {
            if (!this.Entity.IsDragged)
            {
                // Subtracting 0.5 centres the noise on zero, so the wobble goes both ways around
                // the slot.
                Vector2 randomPosition = new Vector2(Mathf.PerlinNoise(randomPerlinX, Time.time * hoverSpeed + randomPerlinX) - 0.5f,
                                                     Mathf.PerlinNoise(Time.time * hoverSpeed + randomPerlinY, randomPerlinY) - 0.5f);
                randomPosition.Scale(movementRange);
                Vector3 newPosition = platform.transform.position + (Vector3)(gridFormationOffset + randomPosition) - this.Entity.BottomAnchorOffset;
                // Only y is clamped, so the wobble never carries the entity below the lower limit.
                newPosition.y = Mathf.Max(newPosition.y, platform.HoverLowerLimit.position.y);

                if (platform.IsDragged) //prevents the toys from lagging behind when the user is dragging a platform
                {
                    entity.transform.position = newPosition;
                }
                else //this keeps the movement smooth when clusters reformat as a result of drag and drop operations
                {
                    // With lerpSpeed 10 at 60 frames per second, the entity closes about a sixth
                    // of the remaining gap each frame.
                    entity.transform.position = Vector3.Lerp(entity.transform.position, newPosition, Time.deltaTime * lerpSpeed);
                }
            }
        }
    }
}
