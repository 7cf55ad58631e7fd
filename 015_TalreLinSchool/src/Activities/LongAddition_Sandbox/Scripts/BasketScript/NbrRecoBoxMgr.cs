/*
 * Owns the list of NbrRecoBox clones, one per digit slot, created from a hidden template in the
 * order AddBox is called. Callers run Prepare, add the boxes, and then use FindBox to locate the
 * box under a point. After recognition, AnswerIsAnAcceptableNumber checks that the recognised
 * boxes form one unbroken run and reports its ends. GetValue then turns that run into an integer,
 * with the lowest index as the units digit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TalreLin.School.Activities.LongAddition_Sandbox.Scripts.BasketScript
{
#pragma warning disable 0618
    [Obsolete]
    public class NbrRecoBoxMgr : MonoBehaviour
    {
        [SerializeField] NbrRecoBox m_BoxModel;
        [SerializeField] GameObject m_BoxDirectory;

        List<NbrRecoBox> m_LRecoBox = new List<NbrRecoBox>();

        public void Prepare()
        {
            // The template stays inactive, and each clone is activated in AddBox.
            m_BoxModel.gameObject.SetActive(false);
        }

        public int GetNbBox()
        {
            return m_LRecoBox.Count;
        }
        public NbrRecoBox GetBox(int i)
        {
            return m_LRecoBox[i];
        }

        /// <summary>
        /// Returns the live list, so changes made by the caller affect this manager.
        /// </summary>
        public List<NbrRecoBox> GetLBox()
        {
            return m_LRecoBox;
        }

        public void ClearContent()
        {
            for (int i = 0; i < m_LRecoBox.Count; i++)
            {
                m_LRecoBox[i].Reset();
            }
        }

        public void ResetReco()
        {
            for (int i = 0; i < m_LRecoBox.Count; i++)
            {
                m_LRecoBox[i].Reset();
            }
        }

        public void AddBox(Bounds _Bds)
        {
            GameObject objDuplicate = Object.Instantiate(m_BoxModel.gameObject);
            // The clone is reparented before Prepare runs, so its local position is taken relative
            // to m_BoxDirectory.
            objDuplicate.transform.parent = m_BoxDirectory.transform;
            NbrRecoBox oBox = objDuplicate.GetComponent<NbrRecoBox>();
            oBox.gameObject.SetActive(true);
            oBox.Prepare(_Bds);
            m_LRecoBox.Add(oBox);
        }

        public void UpdateBounds(int whichBox, Bounds _Bds)
        {
            m_LRecoBox[whichBox].UpdateBounds(_Bds);
        }

        /// <summary>
        /// Returns the first box in list order that contains the point, or null when none does.
        /// Where boxes overlap, the earlier one wins.
        /// </summary>
        public NbrRecoBox FindBox(Vector3 Pos)
        {
            for (int i = 0; i < m_LRecoBox.Count; i++)
            {
                if (m_LRecoBox[i].Contains(Pos))
                {
                    return m_LRecoBox[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Checks only the first MaxDigit boxes, and MaxDigit must not exceed the box count.
        /// </summary>
        public bool AreAllRecoDone(int MaxDigit)
        {
            for (int i = 0; i < MaxDigit; i++)
            {
                if (!m_LRecoBox[i].m_RecoDone)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Example with five boxes where only boxes 1, 2 and 3 are recognised: MinDigit is 1, the
        /// scan stops at box 4 so MaxDigit is 3, and no later box is set, so the result is true. If
        /// box 4 were recognised and box 3 not, MaxDigit would be 2 and the last loop returns
        /// false. With no box recognised, both stay -1 and the result is false.
        /// </summary>
        public bool AnswerIsAnAcceptableNumber(out int MaxDigit, out int MinDigit)
        {
            MaxDigit = MinDigit = -1;
            for (int i = 0; i < m_LRecoBox.Count; i++)
            {
                if (m_LRecoBox[i].m_RecoDone)
                {
                    MinDigit = i;
                    break;
                }
            }
            if (MinDigit == -1)
            {
                return false;
            }

            MaxDigit = m_LRecoBox.Count - 1;
            for (int i = MinDigit + 1; i < m_LRecoBox.Count; i++)
            {
                if (!m_LRecoBox[i].m_RecoDone)
                {
                    MaxDigit = i - 1;
                    break;
                }
            }

            for (int i = MaxDigit + 1; i < m_LRecoBox.Count; i++)
            {
                if (m_LRecoBox[i].m_RecoDone)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Box MinDigit is the units digit. Values 4, 2 and 7 in boxes 1 to 3 give 4 + 20 + 700 =
        /// 724.
        /// </summary>
        public int GetValue(int MaxDigit, int MinDigit)
        {
            int NbrA = 0;
            int Mult = 1;
            for (int i = MinDigit; i <= MaxDigit; i++)
            {
                NbrA += m_LRecoBox[i].m_Value * Mult;
                Mult *= 10;
            }
            return NbrA;
        }
    }
}
#pragma warning restore 0618
