/*
 * Shows any value with one object from texture 0; Compute stores the value, but the value never
 * changes what is drawn.
 */
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableUnique : Valuable
    {
        protected override void Compute( float _Value )
		{
            gameObject.ClearAllChild();
            m_LChild.Clear( );
			
			m_Value = _Value;
			
			m_LChild.Add( CreateObj( 0 ) );
			if ( m_OnComputedLGO != null )
				m_OnComputedLGO( m_LChild );
			if ( m_OnComputed != null )
				m_OnComputed(  );
		}
    }
}
