/*
 * Destroys its GameObject once the attached particle system has been seen playing with live
 * particles and then runs out of particles.
 */
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.Utils {

    [RequireComponent(typeof(ParticleSystem))]
    public class ParticleSystemAutoDestroy : MonoBehaviour
    {
        private ParticleSystem particles;
        private bool trackParticles = false;

        private void Start()
        {
            particles = GetComponent<ParticleSystem>();
        }

        private void Update()
        {
            if (particles.isPlaying && !trackParticles)
            {
                // Waiting for a first live particle stops destruction before emission begins.
                trackParticles = particles.particleCount > 0;
            }

            if (trackParticles && particles.particleCount == 0)
                Destroy(gameObject);
        }
    }
}
