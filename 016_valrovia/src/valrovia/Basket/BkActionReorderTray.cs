/*
 * Rearranges every item on a tray into a pattern centred in the tray's interior and animates them
 * there. StartAction hands each item to MooveItem, which queues its moves in a private ActionMgr.
 * Update_LL runs that manager and keeps the action alive while moves remain.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;

namespace VALROVIA.Basket
{
	public class BkActionReorderTray : ActionBase
	{
		BkTray							m_Tray;
		int								m_column;
		BkModelBase						m_type;
		ActionMgr						m_ActionMgr		= new ActionMgr();
		List<Vector3>					m_LPosTarget;

		public BkActionReorderTray( BkTray _Tray, int _currentColumn, BkModelBase _type)
		{
			m_Tray   = _Tray;
			m_column = _currentColumn;
			m_type   = _type;
		}

		private void MooveItem(int itemNum, BkItemBase item)
		{
			// The item count and interior bounds are read again for each item, so the layout uses
			// the tray's state at StartAction.
			int itemCount = m_Tray.m_TrayItemMgr.CountNbItem();
			Vector3 min   = m_Tray.GetGlobalInternMin();
			Vector3 max   = m_Tray.GetGlobalInternMax();
			Vector3 target;
			float percent = 0.45f;
			// These are exact type checks, so subclasses of these models fall through to the dice
			// layout. Place-value columns past the first use a wheel of half the interior height.
			// Noom columns past the first use a wheel of 0.65 of it, and each item is reset to the
			// model's item size, then shrunk to half of that over 0.1 s. Everything else uses a
			// dice layout at 0.45.
			if ((m_type.GetType() == typeof(PlaceValueModel) && m_column > 0))
			{
				percent = 0.5f;
				target = BkHandFunc.PosInWheel(itemNum, itemCount, (max.y - min.y) * percent);
			}
			else if ((m_type.GetType() == typeof(NoomModel) && m_column > 0))
			{
				percent = 0.65f;
				target = BkHandFunc.PosInWheel(itemNum, itemCount, (max.y - min.y) * percent);
				item.gameObject.transform.localScale = m_type.GetItemSize(m_column);
				ActionScaleGameObject	scaleAction = new ActionScaleGameObject(item.gameObject, Ease.SineOut, item.gameObject.transform.localScale * 0.5f, 0.1f, null);
				m_ActionMgr.Add(scaleAction);
			}
			else
				target = BkHandFunc.PosInDice(itemNum, itemCount, (max.y - min.y) * percent);
			target += (max + min) / 2.0f;
			target.z = max.z - 1;
			target = BkHandFunc.SetZFromXY(target);
			ActionMoveGameObject		Action = new ActionMoveGameObject(item.gameObject, Ease.SineOut, target, 0.5f, null);
			m_ActionMgr.Add(Action);
		}

		public override void StartAction()
		{
			base.StartAction();
			int itemCount = m_Tray.m_TrayItemMgr.CountNbItem();
			Vector3 min   = m_Tray.GetGlobalInternMin();
			Vector3 max   = m_Tray.GetGlobalInternMax();

			for (int itemNum = 0; itemNum < itemCount; itemNum++)
			{
				BkItemBase item = m_Tray.m_TrayItemMgr.GetItem(itemNum);
        
				MooveItem(itemNum, item);
			}
		}

		public override bool Update_LL()
		{
			m_ActionMgr.Update();
			return (m_ActionMgr.GetNbAction() > 0);
		}
	}
}
