/*
 * Draws a whole number as a column of Child figures, ten fingers per figure. Compute rebuilds
 * every figure under the anchor whenever SetValue runs and keeps them in m_LC. GetSubChilds then
 * flattens the raised fingers of all figures into one list.
 */
using TalreLin.School.Core.Valuables.Scripts;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.FingerBlitz_Quiz
{
    public class ChildFingers : ValuableBase
    {
        [SerializeField]
        private Child m_ChildPrefab;
        [SerializeField]
        private RendererAnchor m_Root;

        public override void SetValue(float _value, float _valueMax = 1000)
        {
            base.SetValue(_value, _valueMax);
            Compute();
        }

        /// <summary>
        /// Figures made by the last Compute, read by GetSubChilds.
        /// </summary>
        private List<Child> m_LC = new List<Child>();

        private void Compute()
        {
            // Earlier figures are destroyed and forgotten before the new count is built; a value
            // of 0 leaves the column empty.
            m_Root.gameObject.ClearAllChild();
            m_LC.Clear();
            // Splits into full tens and a remainder: 37 gives lN 3, lS 7; 30 gives lN 3, lS 0.
            int lN = Mathf.FloorToInt(IntValue / 10f);
            int lS = IntValue - lN * 10;
            // Shifts the column by one 3.5-unit slot depending on whether a partial figure
            // follows: for 37, full figures sit at y 0, -3.5, -7 and the partial at -10.5; for 30
            // they sit at 3.5, 0, -3.5.
            int lS2 = lS > 0 ? 1 : 0;
            for (int idx = 0; idx < lN; idx++)
            {
                Child lC = instantiator.InstantiatePrefabForComponent<Child>(m_ChildPrefab);
                lC.SetValue(10f, 1000f);
                lC.transform.SetParent(m_Root.transform);
                lC.transform.localScale = Vector3.one;
                lC.transform.localPosition = new Vector3(0f, -(idx - 1 + lS2) * 3.5f, 0f);
                // Cycles through the face sprites so neighbouring figures differ.
                lC.SetFace(idx % lC.FaceLength);
                m_LC.Add(lC);
            }

            if (lS > 0)
            {
                Child lC = instantiator.InstantiatePrefabForComponent<Child>(m_ChildPrefab);
                lC.SetValue(lS, 1000f);
                lC.transform.SetParent(m_Root.transform);
                lC.transform.localScale = Vector3.one;
                lC.transform.localPosition = new Vector3(0f, -(lN - 1 + lS2) * 3.5f, 0f);
                lC.SetFace(lN % lC.FaceLength);
                m_LC.Add(lC);
            }

            // After the anchor's own Compute, x is forced back to 0 for every child, so only the
            // vertical spacing set above stays in effect.
            m_Root.Compute();

            foreach (Transform child in m_Root.transform)
            {
                var lPos = child.transform.localPosition;
                lPos.x = 0f;
                child.transform.localPosition = lPos;
            }
        }

        /// <summary>
        /// Returns the raised fingers of all figures, in figure order.
        /// </summary>
        public override List<GameObject> GetSubChilds()
        {
            var lRetLGo = new List<GameObject>();
            for (int idx = 0; idx < m_LC.Count; idx++)
            {
                lRetLGo.AddRange(m_LC[idx].LChild);
            }
            return lRetLGo;
        }
    }
}
