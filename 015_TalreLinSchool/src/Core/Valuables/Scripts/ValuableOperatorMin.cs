/*
 * Horizontal variant that, after the base layout, raises the sign to half the height of the
 * shorter of the two anchors.
 */
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableOperatorMin : ValuableOperatorBase
    {
		public override void Compute()
		{
			base.Compute();
			if ( m_Vertical == false )
			{
				var size1 = m_RndAnch1.gameObject.BoundsRender(true).size;
				var size2 = m_RndAnch2.gameObject.BoundsRender(true).size;

				m_Sign.transform.localPosition = new Vector3( 0, Mathf.Min(size1.y, size2.y) * 0.5F, 0 );
			}
		}
    }
}
