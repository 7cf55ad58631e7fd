/*
 * Animates the last full hundred of a hundreds list back into its box, moving its local position
 * and scale linearly over 0.75 s from its list pose to its in-box pose. When both interpolations
 * finish, the element is removed from the list and destroyed, and the box is asked to refill with
 * a hundred.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.Centinette;
using Math = VALROVIA.Core.Math;

namespace TalreLin.School.Core.Tools.Centinette
{
    public class ActionRemoveHundred : ActionBase
    {
        NumBox100ListHundred m_BoxListHundred;

        ActionInterpolateVec3 m_ActionMove;
        ActionInterpolateVec3 m_ActionScale;
        int m_IdxInList;

        public ActionRemoveHundred( NumBox100ListHundred _BoxListHundred)
        {
            m_BoxListHundred = _BoxListHundred;
        }

        public override void StartAction()
        {
            // Only the last entry is taken. With an empty list the index is -1, so nothing is
            // started, not even the base action, and Update_LL ends at once.
            m_IdxInList = m_BoxListHundred.m_LHundredFull.Count - 1;

            if ( m_IdxInList < 0)
            {
                return;
            }



            Vector3 VPosInList = m_BoxListHundred.GetPositionInList(m_IdxInList);

            m_ActionMove = new ActionInterpolateVec3(Math.Ease.Linear, VPosInList, m_BoxListHundred.m_InBoxPosition, 0.75f);
			m_ActionScale = new ActionInterpolateVec3(Math.Ease.Linear, m_BoxListHundred.m_InListScale, m_BoxListHundred.m_InBoxScale, 0.75f);

			m_ActionMove.StartAction();
			m_ActionScale.StartAction();
			base.StartAction();
        }

        public override bool Update_LL()
        {
            bool bContinu = false;

            if ( m_IdxInList < 0)
            {
                return false;
            }

			// The non-short-circuit |= runs both interpolations every frame, and the action
			// continues while either one is unfinished.
			bContinu |= m_ActionScale.Update_LL();
			bContinu |= m_ActionMove.Update_LL();

			m_BoxListHundred.m_LHundredFull[m_IdxInList].transform.localScale = m_ActionScale.GetValue();
			m_BoxListHundred.m_LHundredFull[m_IdxInList].transform.localPosition = m_ActionMove.GetValue();

			if (bContinu == false)
			{
				GameObject GoToDestroy = m_BoxListHundred.m_LHundredFull[m_IdxInList];
				m_BoxListHundred.m_LHundredFull.RemoveAt(m_IdxInList);
				Object.Destroy(GoToDestroy);
				m_BoxListHundred.m_NumBox100.FillBoxWithHundred();
			}

			return bContinu;
        }


    }
}
