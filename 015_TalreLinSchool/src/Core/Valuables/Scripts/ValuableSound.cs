/*
 * Shows a value as a clickable group that plays it. Compute makes clicks call PlaySound and puts
 * six objects from texture 0 under one parent named after the value. It then fires the computed
 * callbacks.
 */
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableSound : Valuable
    {
        public BoxCollider m_BxCol;
        public Color m_Col;

        protected override void Compute( float _Value )
        {
            Clear();
            m_Value = _Value;
			
			m_OnClicked = PlaySound;

			var GO = new GameObject( m_Value.ToString( ) );
			
			System.Collections.Generic.List< GameObject > LGOToAttachByPlus = new System.Collections.Generic.List< GameObject >();
			
			m_Col.r = 0.0F;
			m_Col.g = 0.0F;
			m_Col.b = 0.0F;
			m_Col.a = 1;
			for ( int j = 0 ; j < 6 ; j++ )
			{
				var go = CreateObj( 0 );
				go.transform.parent = GO.transform;
				LGOToAttachByPlus.Add( go );
			}
			
			m_LChild.Add( GO );
            
            SetParent(GO);

			if ( m_OnComputedLGO != null )
				m_OnComputedLGO( m_LChild );
			if ( m_OnComputed != null )
				m_OnComputed(  );
		}
		
		public void PlaySound()
		{
			// The cast drops any fraction, e.g. 3.7 plays 3.
			NbrSoundMgr.PlayNumber( ( int ) m_Value );
		}
	}
}
