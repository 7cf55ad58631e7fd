/*
 * Represents a numbered jump platform. Update pushes changes of number and flag into the label and
 * the flag object. Child VisibilityDispatchers report visibility so that the platform can be
 * marked destroyable once it has been seen and then gone fully off screen. TriggerEnter exposes a
 * trigger contact until LateUpdate clears it. Explode plays particles, hides the ground and label,
 * and holds off destruction until the particle lifetime ends, when visibility is checked again.
 * Reset restores the visuals, and the nested Factory lets the container build platforms.
 */
using TalreLin.Entities;
using TalreLin.School.Activities.CountingJump_MiniGame.Utils;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using UnityEngine;

namespace TalreLin.School.Activities.CountingJump_MiniGame.Entities
{
    public class Platform : EntityProperty
    {
        public int number;

        [SerializeField]
        private TextMesh text;
        [SerializeField]
        private SpriteRenderer ground;
        [SerializeField]
        private Transform pivot;
        [SerializeField]
        private ParticleSystem explosion;
        [SerializeField]
        private Transform flagTransform;

        public Transform Pivot { get { return this.pivot; } }

        public bool busy;
        public bool flag;
        private bool hasBeenSeen;
        private bool canBeDestroyed;
        private bool flagOld;

        /// <summary>
        /// Starting at -1 makes the first Update write the label, unless number is itself -1.
        /// </summary>
        private int numberLast = -1;
        private List<VisibilityDispatcher> visibilities;

        private void Start()
        {
            UpdateFlag();
            // Handlers are attached in Start, so visibility events before Start are not recorded.
            visibilities = this.GetComponentsInChildren<VisibilityDispatcher>().ToList();
            foreach (var v in visibilities)
            {
                v.onBecameInvisible += OnBecameInvisible;
                v.onBecameVisible += OnBecameVisible;
            }
        }

        private void Update()
        {
            if (number != numberLast)
            {
                UpdateNumber();
            }
            if (flag != flagOld)
            {
                UpdateFlag();
            }
        }

        private void UpdateNumber()
        {
            numberLast = number;
            text.text = number.ToString();
        }

        private void UpdateFlag()
        {
            flagTransform.gameObject.SetActive(flag);
            flagOld = flag;
        }

        private void OnBecameVisible()
        {
            hasBeenSeen = true;
        }
        private void OnBecameInvisible()
        {
            // The platform counts as off screen only when no child dispatcher reports Visible.
            bool noneVisible = true;
            foreach (var v in visibilities)
            {
                if (v.Visible)
                {
                    noneVisible = false;
                    break;
                }
            }
            // A platform that was seen once and has no visible child now may be destroyed, but
            // never while its explosion is playing.
            canBeDestroyed = (hasBeenSeen
                           && noneVisible)
                           && !Exploded;
        }

        public bool TriggerEnter { get; private set; }
        public bool Exploded { get; private set; }

        public bool CanBeDestroyed()
        {
            return canBeDestroyed;
        }
        public bool IsVisible()
        {
            // This does not use canBeDestroyed: it tests the ground renderer's bounds against the
            // main camera frustum at the time of the call.
            return IsVisibleFrom(ground, Camera.main);
        }

        private bool IsVisibleFrom(Renderer renderer, Camera camera)
        {
            Plane[] cameraConesOfVisionPlanes = GeometryUtility.CalculateFrustumPlanes(camera);
            return GeometryUtility.TestPlanesAABB(cameraConesOfVisionPlanes, renderer.bounds);
        }
        private void OnTriggerEnter(Collider collider)
        {
            // The flag holds only until this frame's LateUpdate, so it has to be read earlier in
            // the same frame.
            TriggerEnter = true;
        }
        private void LateUpdate()
        {
            TriggerEnter = false;
        }

        public void Explode()
        {
            explosion.Play();
            ground.enabled = false;
            text.text = "";
            Exploded = true;
            // Any pending destroy mark is dropped while exploding; EndExplosion runs the
            // visibility check again once the particles are done.
            if (canBeDestroyed)
            {
                canBeDestroyed = false;
            }
            // Invoke looks the method up by name, so renaming EndExplosion would stop it from
            // running; the delay is the particle start lifetime in seconds.
            Invoke("EndExplosion", explosion.startLifetime);
        }
        private void EndExplosion()
        {
            Exploded = false;
            OnBecameInvisible();
        }

        /// <summary>
        /// Restores the visuals Explode hid; canBeDestroyed and hasBeenSeen are left as they are.
        /// </summary>
        public void Reset()
        {
            GetComponentInChildren<ParticleSystem>().Stop();
            ground.enabled = true;
            text.text = number.ToString();
            TriggerEnter = false;
            Exploded = false;
        }

        public class Factory : Factory<Platform>
        {
        }
    }
}
