/*
 * Pushes overlapping pieces apart. While another collider stays inside this trigger and both
 * objects carry an active GoAvoidance, this piece's root steps away from the other's root. No step
 * happens if either piece is being dragged or this one is kinematic. Colliders without GoAvoidance
 * are remembered so later calls skip them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Scripts
{
    public class GoAvoidance : MonoBehaviour
    {
        [SerializeField] private Touchable m_Tch;
        public bool m_IsKinematic;
            
        public Touchable Tch
        {
            get { return m_Tch; }
            set { m_Tch = value; }
        }
        
        /// <summary>
        /// Entries are only ever added.
        /// </summary>
        private readonly List<GameObject> m_LDoNotTest = new List<GameObject>();
        public bool m_IsActive = true;

        void OnTriggerStay(Collider _col)
        {
            if (!m_IsActive)
            {
                return;
            }

            GoAvoidance hGoAvoid = _col.gameObject.GetComponent<GoAvoidance>();
            
            if (m_IsActive && !m_LDoNotTest.Contains(_col.gameObject) && hGoAvoid != null && hGoAvoid.m_IsActive)
            {
                Touchable hTch = hGoAvoid.m_Tch;

                if ((hTch != null && !hTch.IsDraged) && !m_IsKinematic && !m_Tch.IsDraged)
                {
                    Vector3 hDir = m_Tch.GetRoot().transform.position - hTch.GetRoot().transform.position;
                    hDir.x += Random.Range(-0.5f, 0.5f);
                    hDir.y += Random.Range(-0.5f, 0.5f);
                    hDir = hDir.normalized;
                    // The half-unit jitter keeps the direction nonzero even when both roots
                    // coincide. The direction is then scaled to 10 units per second, and z is
                    // zeroed so depth never changes.
                    hDir = hDir * Time.deltaTime * 10f;
                    hDir.z = 0f;

                    m_Tch.GetRoot().transform.position += hDir;
                }
            }
            else if (hGoAvoid == null && !m_LDoNotTest.Contains(_col.gameObject))
            {
                m_LDoNotTest.Add(_col.gameObject);
            }
        }
    }
}
