/*
 * Apple item that leans its sprite with the basket's motion: FX_BasketMove sets a target tilt, and
 * each ManualUpdate hides the ground shadow and moves the tilt halfway toward that target, but
 * only while the item is not in hand.
 */
using UnityEngine;

namespace VALROVIA.Basket
{
	public class ApItemApple : BkItemBase
	{
		// Method
		public override string GetModelNameStr()
		{
			return "Apple";
		}

		public override void ManualUpdate()
		{
			if ( m_SpriteApple )
			{
				if ( m_SpriteGroundShadow != null )
				{
					m_SpriteGroundShadow.color = new Color( 1,1,1,0 );
				}

				// Vertical tilt
				if ( !m_IsInHand && m_Tilt != m_TiltTarget )
				{
					// Each update moves halfway to the target: from 0 toward 20° the tilt goes 10,
					// 15, 17.5 and so on, until it is within 0.01° and snaps to the target.
					SmallTilt( m_Tilt * 0.5f + m_TiltTarget * 0.5f );
					if ( Mathf.Abs( m_Tilt - m_TiltTarget ) < 0.01f )
					{
						m_Tilt = m_TiltTarget;
					}
				}
			}
		}

		public void SmallTilt( float _AngleDegree )
		{
			if ( m_Sprite != null )
			{
				m_Tilt = Mathf.Clamp( _AngleDegree , -m_MaxTiltDegree , m_MaxTiltDegree );
				Vector3	Vect = new Vector3( 0 , 0 , m_Tilt );
				m_Sprite.transform.eulerAngles = Vect;
			}
		}

		// Effect
		public override void FX_BasketMove( float Dx )
		{
			// Horizontal motion maps to 40° per unit, then clamps: Dx 0.5 gives 20°, and Dx 2
			// gives 40° rather than 80°.
			m_TiltTarget = Mathf.Clamp( Dx * 40 , -m_MaxTiltDegree , m_MaxTiltDegree );
		}


		public GameObject		m_Sprite;
		private	float			m_MaxTiltDegree = 40.0f;
		private	float			m_Tilt = 0;
		private	float			m_TiltTarget = 0;

		public SpriteRenderer	m_SpriteApple;
		public SpriteRenderer	m_SpriteAppleShadow;
		public SpriteRenderer	m_SpriteAppleGrowing;
		public SpriteRenderer	m_SpriteGroundShadow;
	}
}
