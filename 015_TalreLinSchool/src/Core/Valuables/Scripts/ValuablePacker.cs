/*
 * Rearranges a valuable's child objects whenever it finishes computing. Awake subscribes Pack to
 * m_Vlb.m_OnComputedLGO. Each call builds a new Packer from the box collider and settings, then
 * shifts every packed object by m_Decal.
 */
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuablePacker : MonoBehaviour
    {
        public BoxCollider m_BxCol;
		public ValuableBase m_Vlb;
        public Vector3 m_Decal = new Vector3(0,0,-0.1F);
        public bool m_FitScale = true;
        public bool m_Recenter = true;
        public float m_SclCol = 1.0F;
        public int m_IterrationNbr = 100;

        void Awake()
        {
			m_Vlb.m_OnComputedLGO += Pack;
        }

        public void Pack( System.Collections.Generic.List< GameObject > _LGo )
        {
            new Packer( m_BxCol ){ m_Recenter = m_Recenter, m_FitScale = m_FitScale, m_SclCol = m_SclCol, m_IterationNbr = m_IterrationNbr}.Pack( _LGo );
            for ( int i = 0 ; i < _LGo.Count ; i++ )
                _LGo[i].transform.localPosition += m_Decal;
        }
    }
}
