/*
 * Draws a dotted line along a spline by placing one still particle on each spline point. Draw
 * takes control points either from controlPoints or from the world positions of the given
 * transforms. It gets points spaced distBetweenDot apart from SplineUtil.CreateSpline, and then
 * emits particles and sets their position, colour, size and velocity. Every position is shifted by
 * minus the world position of parentTransforms. OnEnable puts the last drawn points back once a
 * ParticleSystem has been found.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Hub.Navigation
{
    public class SplineDotDrawer : MonoBehaviour
    {
        //Drawn dots
        private List<Vector2> points;

        [Tooltip("Use ControlPoints if checked. Otherwise use child position of ParentTransform")]
        public bool useGivenControlPoint = true;

        [Tooltip("Only used if UseGivenControlPoint is checked")]
        public List<Vector2> controlPoints;

        [Tooltip("Used to determine ControlPoints if UseGivenControlPoint unchecked")]
        public Transform parentTransforms;

        public float radius = 3f;

        //Color of the dots
        public Color color;

        //Distance between two dots
        public float distBetweenDot = 10f;

        private Vector2 particleSystemOffset = Vector2.zero;

        private ParticleSystem particleSystem;

        private ParticleSystem.Particle[] particles;


        //Function to draw the dots that will follow the spline
        public void Draw(List<Transform> transformList)
        {
            if (!useGivenControlPoint)
            {
                // In this mode, controlPoints is overwritten with the world positions of
                // transformList, dropping z. In the other mode, transformList is not read.
                controlPoints = new List<Vector2>(transformList.Count);

                foreach (var t in transformList)
                {
                    controlPoints.Add(t.position);
                }
            }

            points = SplineUtil.CreateSpline(controlPoints, distBetweenDot);
            // Used in both modes, so parentTransforms must always be assigned.
            particleSystemOffset = -(Vector2) parentTransforms.position;
            CreateParticleSystem();
            DrawDotsWithParticleSystem();
        }


        /// <summary>
        /// The particle buffer is grown whenever a Draw call yields more spline points than it holds.
        /// </summary>
        private void CreateParticleSystem()
        {
            if (particleSystem == null)
            {
                // The ParticleSystem is looked up once, on this same object, during the first
                // Draw.
                particleSystem = GetComponent<ParticleSystem>();
                if (particleSystem == null)
                {
                    Debug.LogError("SplineDotDrawer need a Particule system if not in GL mode.");
                    return;
                }

            }

            // The buffer only grows. A later, shorter spline reuses the larger array, and the
            // extra entries are left out by the count passed to SetParticles.
            if (particles == null || particles.Length < points.Count)
                particles = new ParticleSystem.Particle[points.Count];
        }

        private void DrawDotsWithParticleSystem()
        {
            // SetParticles with points.Count replaces the system's particles with exactly the
            // first points.Count entries of the buffer, which have been repositioned in the loop.
            particleSystem.Emit(new ParticleSystem.EmitParams(), points.Count);
            particleSystem.GetParticles(particles);

            for (int i = 0; i < points.Count; i++)
            {
                particles[i].position = points[i] + particleSystemOffset;
                particles[i].startColor = color;
                particles[i].startSize = radius;
                // Zero velocity keeps each dot fixed on its spline point.
                particles[i].velocity = Vector3.zero;
            }

            particleSystem.SetParticles(particles, points.Count);
        }

        private void OnEnable()
        {
            if (particleSystem != null) DrawDotsWithParticleSystem();
        }
    }
}
