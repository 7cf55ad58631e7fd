/*
 * Plays the end-of-exercise error sequence one column at a time. For each column it speaks the
 * column's operation and waits for the sentence to finish. It then marks the column and any
 * missing carry card, and pauses 1.5 s before moving on. After the last column it shows the not-OK
 * sprite on the basket and ends. m_Step drives the whole sequence, while m_StepCollumn tracks the
 * stages inside one column and is reset to 0 for each new one.
 */
using UnityEngine;
using VALROVIA.Core.Math;


namespace VALROVIA.Basket
{
	public class BkActionFinalError : ActionBase
	{
		int	m_NbrSoundID;
		float	m_LastTime;
		int		m_Step;
		int		m_CurrentCollumn;
		int		m_StepCollumn;

		BkBasket2	m_Basket;



		public			BkActionFinalError( BkBasket2 _Bask )
		{
			m_Basket = _Bask;
		}


		public			override void	StartAction()
		{
			base.StartAction();
			m_NbrSoundID = -1;
			m_LastTime = 0.0f;
			m_Step = 0;
			m_CurrentCollumn = 0;
			m_StepCollumn = 0;
		}


		void	ShowTransfo( int Coll )
		{
			if (m_Basket.CurrentIsAddition() == false)
				return;

			int		NbItem;

			// Only additions get this far. A card showing 1 is added to the upper transformer only
			// when the column's goal transformer value is positive and no card is on it yet.
			NbItem = m_Basket.GetLevel().GetGoalTransfo( Coll, m_Basket.CurrentIsAddition() );
			if ( NbItem <= 0)
				return;
			
			if ( m_Basket.GetCardOnTransfo( Coll ) != null )
				return;
			
			BkTransfo2		Trans;
			Trans = m_Basket.GetLevel().m_TransfoMgr.GetTransfoSup( Coll );
			
			m_Basket.CreateCardOnTransfoForAddition( Trans, 1 );
			
			m_Basket.ShowSpriteValidationOnTransfo( Coll, false );
		}

		public		bool	UpdateCollumn( int Coll )
		{
			if (m_StepCollumn == 0)
			{
				m_NbrSoundID = BkBasketFunc.SayColumnOperation( m_Basket, Coll, m_Basket.GetLTrayOrderForWriting(), 0, true );

				m_StepCollumn = 1;
			}
			if (m_StepCollumn == 1)
			{
				// An ID of -1 means no sentence was started, so the column moves on without
				// waiting.
				if ((m_NbrSoundID == -1) || (NbrSoundMgr.IsStillPlayingSentence( m_NbrSoundID ) == false))
				{
					m_Basket.ShowSpriteValidationOnCollumn(Coll);
					ShowTransfo( Coll );
					m_LastTime = Time.time;
					m_StepCollumn = 2;
				}
			}
			if ((m_StepCollumn == 2) && (Time.time > (m_LastTime + 1.5f)))
				return (false);
			return (true);
		}

		public override bool Update_LL()
		{
			if (m_Step == 0)
			{
				if (UpdateCollumn( m_CurrentCollumn ) == false)
				{
					m_CurrentCollumn++;
					if (m_CurrentCollumn >= m_Basket.GetNbCollumn())
					{
						m_LastTime = Time.time;
						m_Step = 1;
					}
					else
						m_StepCollumn = 0;
				}
			}
			if (m_Step == 1)
			{
				m_Basket.ShowSpriteNotOKOnBasket();
				return (false);
			}
			return (true);
		}

	}
}
