/*
 * Lays out every item held by a transformer on a wheel centred in its interior and animates each
 * item there. StartAction plays a release sound at 0.4 volume, then queues one 0.5 s SineOut move
 * per item in a private ActionMgr. Update_LL steps that manager and keeps the action running while
 * any move remains.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;


namespace VALROVIA.Basket
{
	public class ActionReorderTransfo : ActionBase
	{
		BkTransfo2						m_Transfo;
		ActionMgr						m_ActionMgr = new ActionMgr();
		List<Vector3>					m_LPosTarget;

		public ActionReorderTransfo( BkTransfo2 _Transfo )
		{
			m_Transfo = _Transfo;
		}

		public override void StartAction()
		{
			BkSoundMgr.Inst.PlaySound("HandReleaseInTransfo", 0.4f);
			
			base.StartAction();
			int								NbItem;
			NbItem = m_Transfo.m_LItem.Count;
			Vector3			MinGlo, MaxGlo;
			MinGlo = m_Transfo.GetGlobalInternMin();
			MaxGlo = m_Transfo.GetGlobalInternMax();

			for (int ItemNumber = 0; ItemNumber < NbItem; ItemNumber ++ )
			{
				BkItemBase	Item;
				Item = m_Transfo.m_LItem[ItemNumber];
				
				// The wheel radius is half the interior height, e.g. an interior with y from 1 to
				// 3 gives radius 1; the offset is then shifted to the interior centre.
				Vector3 Target = (Vector3)BkHandFunc.PosInWheel(ItemNumber, NbItem, (MaxGlo.y - MinGlo.y) * (0.5f));
				Target += (MaxGlo + MinGlo) / 2.0f;
				Target.z = MaxGlo.z - 1;

				ActionMoveGameObject		Action;

				Action = new ActionMoveGameObject( Item.gameObject, Ease.SineOut, Target, 0.5f, null );
				m_ActionMgr.Add( Action );
			}
		}




		public override bool Update_LL()
		{

			m_ActionMgr.Update();
			return (m_ActionMgr.GetNbAction() > 0);
		}
	}
}
