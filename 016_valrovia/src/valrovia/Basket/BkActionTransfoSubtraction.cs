/*
 * Animates a borrow in a subtraction. The constructor lowers the high column's card by one, lays a
 * clone of the old card over it to fade out, creates a "1" card and sets carry flags on both
 * trays. Update_LL then runs two tracks side by side. In one, the "1" flies into the transformer
 * and on to the low column's tray, whose card then gains ten. In the other, the cloned old card
 * fades out over 2 s while the "1" fades in. The action ends when both tracks are done.
 */
using System;
using UnityEngine;
using VALROVIA.Core.Math;

namespace VALROVIA.Basket
{
	/// <summary>
	/// Classe qui définit une action pour réagir à une retenue
	/// </summary>
	public class BkActionTransfoSubtraction : ActionBase
	{
		private		int							m_Step;
		private		int							m_StepMoveOne;
		private		float						StartTime;

		private		BkLevel						m_Level;


		float					m_Duration = 0.8f;

		BkTransfo2								m_Transfo;
		UnityEngine.SpriteRenderer[]			ASprite_OldCard;
		UnityEngine.SpriteRenderer[]			ASprite_TheOne;
		BkTray									m_Tray;

		GameObject								GOTheOne;
		ActionInterpolate						m_ActionX;
		ActionInterpolate						m_ActionY;
		ActionInterpolate						m_ActionZ;
		ActionInterpolate						m_ActionS;
		Vector3									StartPos;
		Vector3									EndPos;
		Vector3									Decal;
		float									StartScale;
		float									EndScale;


		public			BkActionTransfoSubtraction( BkLevel _Level, BkTransfo2 transf )
			: base()
		{
			m_Level = _Level;
			m_Transfo = transf;

			m_Step = 0;
			m_StepMoveOne = 0;
			Decal = new Vector3( m_Level.GetCollumnWidth() / 3.0f, 0.0f, 0.0f );

			m_Tray = m_Level.m_TrayMgr.GetTray( transf.m_ColumnPowerHigh, 0 );
			m_Tray.m_CarryHasBeenUsed = true;

			GameObject		myCardObject = BkBasket2.Inst.instantiator.InstantiatePrefab( m_Tray.m_GOCard );
			myCardObject.transform.parent = m_Tray.m_GOCard.transform.parent;
			Vector3			CardPos = m_Tray.m_GOCard.transform.position;
			// The clone sits one unit lower on z than the real card.
			CardPos.z -= 1;
			myCardObject.transform.position = CardPos;

			// This is the new high-column value, wrapping 0 to 9: 3 items give 2, and 0 items give
			// 9. If this tray already took ten from an earlier borrow, a value below 9 is raised
			// by ten, e.g. 2 becomes 12.
			int				back_TrayItem = (m_Tray.m_TrayItemMgr.CountNbItem() - 1 + 10) % 10;
			if (m_Tray.m_CarryHasAddedTen == true)
			{
				if ( back_TrayItem < 9)
					back_TrayItem += 10;
			}

			m_Tray.ChangeCardTo( back_TrayItem );

			GOTheOne = m_Tray.CreateCard( 1 );
			ASprite_OldCard = myCardObject.GetComponentsInChildren<UnityEngine.SpriteRenderer>( true );
			ASprite_TheOne = GOTheOne.GetComponentsInChildren<UnityEngine.SpriteRenderer>( true );

			// The first move's interpolators are started here in the constructor, not in
			// StartAction.
			Prepare_StepMoveOne0();
			// Read by the check above when a later borrow has this low column as its high column.
			m_Level.m_TrayMgr.GetTray( transf.m_ColumnPowerLow, 0 ).m_CarryHasAddedTen = true;
		}



		public override void StartAction()
		{
			StartTime = Time.time;
			// The "1" starts fully transparent and appears through the fade in
			// Update_StepChangeFirstCard.
			for (int i = 0; i < ASprite_TheOne.Length; i++)
			{
				Color       color = ASprite_TheOne[i].color;
				color.a = 0.0f;
				ASprite_TheOne[i].color = color;
			}
		}


		/// <summary>
		/// The "1" travels in two moves: first into the carry holder, then onto the low column's
		/// tray. The action ends once the second move and the fade have both finished.
		/// </summary>
		public override bool Update_LL()
		{
			if (m_StepMoveOne == 0)
			{
				if (Update_StepMoveOne(0) == false)
					m_StepMoveOne++;
			}
			else if (m_StepMoveOne == 1)
			{
				if (Update_StepMoveOne(1 ) == false)
				{
					// After the second move the flying "1" is destroyed and the low column's card
					// takes the ten.
					UnityEngine.Object.Destroy(GOTheOne);
					AddTenToLowCard();
					m_StepMoveOne++;
				}
			}

			if (m_Step == 0)
			{
				if (Update_StepChangeFirstCard() == false)
				{
					m_Step++;
				}
			}
			return (m_Step == 0 || m_StepMoveOne < 2);
		}


		private		void	Prepare_StepMoveOne0()
		{
			// The first move runs from the high tray to the transformer, one unit lower on z,
			// growing to three times the transformer's inner radius.
			StartPos = m_Tray.m_GO.transform.position;

			EndPos = m_Transfo.GetPos();
			EndPos.z -= 1;
			StartScale = GOTheOne.transform.localScale.x;
			EndScale = m_Transfo.m_RadiusInt * 3;

			m_ActionX = new ActionInterpolate(Ease.SineIn, StartPos.x, EndPos.x, m_Duration, null);
			m_ActionY = new ActionInterpolate(Ease.SineInOut, StartPos.y, EndPos.y, m_Duration, null);
			m_ActionZ = new ActionInterpolate(Ease.CubicIn, StartPos.z, EndPos.z, m_Duration, null);
			m_ActionS = new ActionInterpolate(Ease.CubicIn, StartScale, EndScale, m_Duration, null);
			m_ActionX.StartAction();
			m_ActionY.StartAction();
			m_ActionZ.StartAction();
			m_ActionS.StartAction();
		}

		private		void	Prepare_StepMoveOne1()
		{
			StartPos = GOTheOne.transform.position;
			BkTray tray = m_Level.m_TrayMgr.GetTray(m_Transfo.m_ColumnPowerLow, 0);
			EndPos = tray.m_GO.transform.position;
			// The second move ends half of Decal (a sixth of a column width) left of the low tray,
			// keeps z, and shrinks to 0.9 of the high tray's scale.
			EndPos -= Decal * 0.5f;
			EndPos.z = StartPos.z;

			StartScale = GOTheOne.transform.localScale.x;
			EndScale = m_Tray.m_GO.transform.localScale.x * 0.9f;

			m_ActionX = new ActionInterpolate(Ease.SineInOut, StartPos.x, EndPos.x, m_Duration, null);
			m_ActionY = new ActionInterpolate(Ease.SineIn, StartPos.y, EndPos.y, m_Duration, null);
			m_ActionZ = new ActionInterpolate(Ease.SineIn, StartPos.z, EndPos.z, m_Duration, null);
			m_ActionS = new ActionInterpolate(Ease.CubicIn, StartScale, EndScale, m_Duration, null);
			m_ActionX.StartAction();
			m_ActionY.StartAction();
			m_ActionZ.StartAction();
			m_ActionS.StartAction();
		}



		/// <summary>
		/// If the low tray's carry was already used, a non-empty tray's card shows count + 9 and an
		/// empty tray's card is left as is. Otherwise the card shows count + 10, e.g. 4 items give
		/// 14.
		/// </summary>
		private		void	AddTenToLowCard()
		{
			BkTray		tray = m_Level.m_TrayMgr.GetTray( m_Transfo.m_ColumnPowerLow, 0 );
			if (tray.m_CarryHasBeenUsed == true)
			{
				if (tray.m_TrayItemMgr.CountNbItem() != 0)
				{
					tray.ChangeCardTo( tray.m_TrayItemMgr.CountNbItem() + 9 );

					return;
				}
			}
			else
				tray.ChangeCardTo( tray.m_TrayItemMgr.CountNbItem() + 10 );
		}


		private		bool	Update_StepMoveOne( int _Step )
		{
			// Only X's result decides when a move ends; all four interpolators share m_Duration
			// and are started together.
			bool	interpolation = m_ActionX.Update();
			m_ActionY.Update();
			m_ActionZ.Update();
			Vector3		VPos = GOTheOne.transform.position;

			VPos.x = m_ActionX.GetValue();
			VPos.y = m_ActionY.GetValue();
			VPos.z = m_ActionZ.GetValue();

			GOTheOne.transform.position = VPos;
			m_ActionS.Update();
			float		Val = m_ActionS.GetValue();
			GOTheOne.transform.localScale = new Vector3( Val, Val, 1.0f );
			// When the first move ends, interpolators for the second move are built at once from
			// the "1"'s current position.
			if ((interpolation == false) && (_Step == 0))
			{
				Prepare_StepMoveOne1();
			}

			return (interpolation);
		}


		private		bool	Update_StepChangeFirstCard()
		{
			// Fades over 2 s, e.g. 0.5 s after StartAction alpha is 0.75; the "1"'s sprite at the
			// same index gets the complementary alpha.
			float		Alpha = 1.0f - (Time.time - StartTime) / (2.0f);

			Alpha = Mathf.Clamp01( Alpha );
			for (int i = 0; i < ASprite_OldCard.Length; i++)
			{
				Color       color = ASprite_OldCard[i].color;
				color.a = Alpha;
				ASprite_OldCard[i].color = color;
				color.a = 1.0f - Alpha;
				if (i < ASprite_TheOne.Length && ASprite_TheOne[i] != null)
					ASprite_TheOne[i].color = color;
			}
			if (Alpha > 0.0f)
				return (true);
			// Only the SpriteRenderer components are destroyed, not the cloned GameObject.
			for (int i = 0; i < ASprite_OldCard.Length; i++)
			{
				UnityEngine.Object.Destroy(ASprite_OldCard[i]);
			}
			return (false);
		}




	}
}
