/*
 * Pushes externally computed particle states into a ParticleSystem. The live particles are read
 * into a reusable 4096-slot buffer, and the first ones take the supplied position, color, size and
 * velocity. Any surplus particles are parked at x = 1000 with a white color and size 0.1.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalreLin.School.Activities.Time_MiniGame.StageSet.Meteo
{
    public class FxAtomeParticle : MonoBehaviour
    {

        public void UpdatePositionAndColor(List <Vector3> _LPos, List <Vector3> _LSpeed, List <Color> _LColor, List <float> _LSize)
        {
            if (particles == null)
                particles = new ParticleSystem.Particle[4096];

            NbPart = m_ParticleSystem.GetParticles(particles);

            // Only as many particles as _LPos has entries are set, so the speed, color and size
            // lists must be at least that long.
            int Mini = Mathf.Min(NbPart, _LPos.Count);

            for (int i = 0; i < Mini; ++i)
            {
                particles[i].position = _LPos[i];
                particles[i].startColor = _LColor[i];
                particles[i].startSize = _LSize[i];
                particles[i].velocity = _LSpeed[i];
            }

            for (int i = Mini; i < NbPart; ++i)
            {
                particles[i].position = VOut;
                particles[i].startColor = Color.white;
                particles[i].startSize = 0.1f;
            }

            m_ParticleSystem.SetParticles(particles, NbPart);
        }

        public ParticleSystem m_ParticleSystem;
        public ParticleSystem.Particle[] particles;
        readonly Vector2 VOut = new Vector3(1000,0,0);
        int NbPart;
    }
}
