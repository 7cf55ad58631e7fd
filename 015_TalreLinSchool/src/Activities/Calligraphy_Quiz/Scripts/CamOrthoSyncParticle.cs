using UnityEngine;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public class CamOrthoSyncParticle : MonoBehaviour
    {
        private float m_OrthoSizeOri;
        private float m_Size1Ori = 1f;

        /// <summary>
        /// This value replaces the camera size read at start as the reference size when it is
        /// non-zero.
        /// </summary>
        public float m_ForcedOri; // pour compatibilité avec les widgets diviser et des prefabs, le passé à leur sert de base a l'ortho ori

        // Use this for initialization
        void Start()
        {
            m_Size1Ori = GetComponent<ParticleSystem>().startSize;
            m_OrthoSizeOri = Camera.main.orthographicSize;
            if (m_ForcedOri != 0f)
            {
                m_OrthoSizeOri = m_ForcedOri;
            }
            Update();
        }

        // Update is called once per frame
        void Update()
        {
            // Particle size follows the camera zoom, e.g. a reference of 5 and a current size of
            // 10 double the start size.
            float Scale = Camera.main.orthographicSize / m_OrthoSizeOri;

            GetComponent<ParticleSystem>().startSize = m_Size1Ori * Scale;
        }
    }
}
