/*
 * Builds, in the constructor, a serial animation that settles a subtraction deal, and only when
 * the basket has a deal with a nonzero cost. The series plays a till sound, moves every
 * subtraction case to the subtraction start position in parallel, and finally swaps each collected
 * item for a Positiv item laid out on a circle under the minus sign. Picking and reparenting the
 * Zero items from the trays is done during construction, not when the series runs. StartAction and
 * Update_LL only forward to the series.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;

namespace VALROVIA.Basket
{
	public class BkActionDealComplete : ActionBase
	{
		/// <summary>
		/// Filled with the reparented items' objects during construction.
		/// </summary>
		List<GameObject> m_LToDestroy = new List<GameObject>();

		private ActionSerie animationAction = new ActionSerie();
		
		private List<BkItemBase> newItems = new List<BkItemBase>();
		
		public BkActionDealComplete(BkBasket2 basket)
		{
			// When there is no deal or its cost is 0, nothing is added to the series.
			if (basket.m_DealSubstraction != null && basket.m_DealSubstraction.m_Cost != 0)
			{
				// The list is refilled below with this deal's Zero items, so entries from an
				// earlier deal are dropped first.
				basket.m_DealSubstraction.m_SubstractedItems.Clear();
				
				animationAction.AddAction(new BkActionPlaySound("caisseEnregistreuse", 0.5f, 0.2f));

				ActionDelegate nextAction = new ActionDelegate();
				nextAction.StartActionEvent += () =>
				{
					newItems.Clear();
				};
				
				animationAction.AddAction(nextAction);

				ActionParallel pixelizeAction = new ActionParallel();

				for (int column = 0; column < basket.m_ACaisseSubstract.Length; column++)
				{
					Transform currentCaseTransform = basket.m_ACaisseSubstract[column].transform;
					Vector3 moveDestination = basket.m_SubstractionBullStartingPos;

					Vector3 caseScaleVector = currentCaseTransform.transform.localScale;
					caseScaleVector.x = 0;
					caseScaleVector.y = 0;
					
					// Each case moves to the same destination, with duration 0.35 s and a sine
					// ease-in.
					var moveToTarget = new ActionMoveGameObject(currentCaseTransform.gameObject, Ease.SineIn, moveDestination, 0.35f);
                    moveToTarget.m_AffectLocalPosition = true;
                    pixelizeAction.AddAction(moveToTarget);

					// Only cases that have a tray column take items; any extra case just moves.
					if (column < BkLevel.Inst.m_TrayMgr.m_NbColumn)
					{
						// Items are taken from the tray at row 1 of this column.
						BkTray tray = BkLevel.Inst.m_TrayMgr.GetTray(column, 1);

						int trayItemCount = tray.m_TrayItemMgr.CountNbItem();
						var replaceList = new List<bool>(trayItemCount);

						for (int i = 0; i < trayItemCount; i++)
						{
							BkItemBase item = tray.m_TrayItemMgr.GetItem(i);

							// Zero items are put under the case so they travel with its move; they
							// are also recorded for the deal step and their component is disabled.
							if (item.m_ModelType == BkItemBase.ModelType.Zero)
							{
								item.transform.parent = currentCaseTransform;
								m_LToDestroy.Add(item.gameObject);
								basket.m_DealSubstraction.m_SubstractedItems.Add(item);
								replaceList.Add(true);
							
							
								item.enabled = false;
							}
							else
							{
								replaceList.Add(false);
							}
						}
						
						// Removing from the highest index down keeps the lower indices still to be
						// visited valid, e.g. with hits at 1 and 3, removing 3 first leaves item 1
						// where it was.
						for (int i = trayItemCount - 1; i >= 0; i--)
						{
							if (replaceList[i])
							{
								var item = tray.m_TrayItemMgr.GetItem(i);
								tray.m_TrayItemMgr.RemoveItem(item);
							}
						}
						
					}
				}

				animationAction.AddAction(pixelizeAction);

				ActionDelegate deal = new ActionDelegate();
				deal.StartActionEvent += () =>
				{
					List<BkItemBase> newItemBases = new List<BkItemBase>();
					
    				// Angle step between replacements; for 4 items it is π/2, placing them at 0°,
    				// 90°, 180° and 270° on a radius of 0.4.
    				float fOmega = 2 * Mathf.PI/ basket.m_DealSubstraction.m_SubstractedItems.Count;
					
					float xCenter = 0;
					float yCenter = 0;
					
					// Because it is intern to the basket, there is no way for the item to slide out. 
					
					int index = 0;
					foreach (BkItemBase item in basket.m_DealSubstraction.m_SubstractedItems)
					{
						// Depth grows by 0.1 per item (0.1, 0.2, ...), so the replacements are
						// staggered in z.
						Vector3 position = new Vector3(xCenter + Mathf.Cos(fOmega * index) * 0.4f, yCenter +  Mathf.Sin(fOmega * index) * 0.4f, 0.1f * (index + 1));
						Transform tMinus = basket.m_SignNegSubstract.transform;
						// Each replacement keeps the original item's column and is created against
						// the minus sign object as a Positiv model.
						BkItemBase newItemBase = basket.GetCurrentModel().CreateItem(tMinus.gameObject, position, item.m_Column,  BkItemBase.ModelType.Positiv);

						newItemBase.ActivatePhysic(false);
						newItemBase.SetIsInBasket(true);

						// The original Zero item is destroyed once its replacement exists.
						Object.Destroy(item.gameObject);

						newItemBases.Add(newItemBase);
						index ++;
					}
					
					// Erase the old item from the list and put in the new one
					basket.m_DealSubstraction.m_SubstractedItems.Clear();

					// After the swap, the deal's list holds the new Positiv items instead of the
					// destroyed ones.
					newItemBases.ForEach((newItem) =>
					{
						basket.m_DealSubstraction.m_SubstractedItems.Add(newItem);
					});

					// The minus child of the sign is hidden once the deal is applied.
					basket.m_SignNegSubstract.transform.Find("Minus").gameObject.SetActive(false);
				};
				
				animationAction.AddAction(deal);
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
