/*
 * Shows a layout of place-value cubes as particles of a single particle system instead of objects,
 * and lets the user drag one particle with the mouse. Start makes particles live effectively
 * forever, and Create fills the system up to count and sets each particle's position from the
 * layout utility; OnValidate reruns Create during play. Update picks the particle under the cursor
 * on press, moves it each frame while the button is held and releases it on button up.
 */
using TalreLin.CameraPerspective.Scripts;
using TalreLin.School.Core.Tools.PlaceValueCube.Entity;
using TalreLin.School.Core.Tools.PlaceValueCube.Utilities;
using UnityEngine;

namespace TalreLin.School.Core.Tools.PlaceValueCube.Test
{
    public class PlaceValueUtilsTestParticles : MonoBehaviour
    {
        [SerializeField] private ParticleSystem particleSystem;
        [SerializeField] private CameraPerspective.Scripts.CameraPerspective perspective;
        public Entity.PlaceValueCube prefab;

        public int count = 1000;

        public Vector3 spacing = new Vector3(0.25f, 0.25f, 0.25f);

        public Vector3 origin = new Vector3(-5, -5, -5);

        private ParticleSystem.Particle[] particles;

        /// <summary>
        /// Index of the particle being dragged, or -1 when none is held.
        /// </summary>
        private int current = -1;

        private Vector3 velocity;
        
        private float speed = 0.02f;

        private void Start()
        {
            ParticleSystem.MainModule mainModule = particleSystem.main;
            // An int.MaxValue lifetime keeps particles from expiring, so the layout stays on
            // screen.
            mainModule.startLifetime = int.MaxValue;
            Create();
        }

        private void Create()
        {
            // Reuses the array when its length already equals count, so repeated OnValidate calls
            // reallocate only after count changes.
            particles = particles != null && particles.Length == count ? particles : new ParticleSystem.Particle[count];
            var length = particleSystem.GetParticles(particles);
            var position = origin;
            var scale = prefab.Size;

            var mainModule = particleSystem.main;
            // Capping at count keeps the system from holding more particles than the array and
            // layout cover.
            mainModule.maxParticles = count;

            // Emits only the shortfall, then reads again so the array holds every live particle
            // before positions are written.
            if (length < count)
            {
                var emitParams = new ParticleSystem.EmitParams
                {
                    startLifetime = int.MaxValue,
                };
                particleSystem.Emit(emitParams, count - length);

                length = particleSystem.GetParticles(particles);
            }

            for (var i = 0; i < count; i++)
            {
                ref var particle = ref particles[i];
                // Each particle gets the position of cube number i.
                particle.position = position = PlaceValueLayoutUtility.GetPosition(i, prefab.Place, prefab.Size, spacing);
            }

            // Writes the first count entries of the array back into the system.
            particleSystem.SetParticles(particles, count);
        }

        private void OnValidate()
        {
            if (Application.isPlaying)
            {
                Create();
            }
        }
        
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                var mouse = perspective.ScreenPointToRay(Input.mousePosition);
                var bounds = new Bounds();
                bounds.size = Vector3.one;
                // Tests a unit-size box around each particle against the ray; every particle is
                // checked, so when several are hit the highest index wins.
                for (var i = 0; i < particles.Length; i++)
                {
                    bounds.center = particles[i].position;
                    if (bounds.IntersectRay(mouse))
                    {
                        current = i;
                    }
                }
            }
            
            if (current != -1)
            {
                // While the button is held, the chosen particle follows the world point under the
                // cursor, and the whole array is pushed back each frame.
                var position = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                var previous = particles[current].position;
                var pos = previous;
                pos.x -= 0.01f;
                particles[current].position = position;
                particleSystem.SetParticles(particles, count);
            }

            // Releasing the button ends the drag; the next press picks a particle again.
            if (Input.GetMouseButtonUp(0) && current != -1)
            {
                current = -1;
            }
        }
    }
}
