/*
 * Builds the animation that reveals a subtraction, but only if the basket has a subtraction deal
 * with a nonzero cost. Each subtraction crate, and each card on the second tray row, flies from
 * m_SubstractionBullStartingPos back to its current local position over 0.35 s. Loose items on
 * second-row trays without a card are held away for the same time. All of these run in parallel;
 * without such a deal the parallel action stays empty.
 */
using UnityEngine;
using VALROVIA.Core.Math;

namespace VALROVIA.Basket
{
	public class BkActionShowSubtract : ActionBase
	{
		private ActionParallel animationAction = new ActionParallel();

		public BkActionShowSubtract(BkBasket2 basket)
		{
			float duration = 0.35f;

			if (basket.m_DealSubstraction != null && basket.m_DealSubstraction.m_Cost != 0)
			{
				ActionParallel action = new ActionParallel();

				for (int i = 0; i < basket.m_ACaisseSubstract.Length; ++i)
				{
					Vector3 tmpPos = basket.m_ACaisseSubstract[i].transform.localPosition;
					// Objects are moved to the start point in the constructor, before StartAction,
					// so they jump there as soon as this action is built.
					basket.m_ACaisseSubstract[i].transform.localPosition = basket.m_SubstractionBullStartingPos;
					ActionMoveGameObject actionMove = new ActionMoveGameObject(basket.m_ACaisseSubstract[i], Ease.QuadIn, tmpPos, duration, null);
					actionMove.m_AffectLocalPosition = true;
					action.AddAction(actionMove);
				}

				for (int i = 0; i < BkLevel.Inst.m_TrayMgr.m_NbColumn; ++i)
				{
					BkTray		tray = BkLevel.Inst.m_TrayMgr.GetTray(i, 1);

					GameObject	cardItem = tray.m_GOCard;
					if (cardItem != null)
					{
						Vector3 tmpPos = cardItem.transform.localPosition;
						cardItem.transform.localPosition = basket.m_SubstractionBullStartingPos;
						ActionMoveGameObject actionMove = new ActionMoveGameObject(cardItem, Ease.QuadIn, tmpPos, duration, null);
						actionMove.m_AffectLocalPosition = true;
						action.AddAction(actionMove);
					}
					else
					{
						int itemCount = tray.m_TrayItemMgr.CountNbItem();
						for (int j = 0; j < itemCount; ++j)
						{
							DesactivateThenActivate		ActionDesActivate;
							ActionDesActivate = new DesactivateThenActivate( tray.m_TrayItemMgr.GetItem(j).m_GO, duration );
							action.AddAction( ActionDesActivate );
						}
					}
				}
				
				animationAction.AddAction(action);   
			}
		}

		public override void StartAction()
		{
			animationAction.StartAction();
		}

	 
		public override bool Update_LL()
		{
			return animationAction.Update_LL();
		}

	}
}
