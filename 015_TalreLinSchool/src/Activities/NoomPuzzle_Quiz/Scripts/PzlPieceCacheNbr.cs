/*
 * Shows the piece's Value as a text label placed on the piece pixel nearest its center.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    /// <summary>
    /// To use with Number.rod pzl
    /// </summary>
    public class PzlPieceCacheNbr : PzlPieceCacheBase
    {
        #region Components
        [SerializeField] TextMesh m_Txt;
        #endregion


        public override void Compute(PuzzlePieceBase _pzl)
        {
            Vector3 center = _pzl.transform.position;
            center.z = -1;
            m_Txt.text = _pzl.Value + "";
            // Overwritten by the nearest-pixel search below; only the final position takes effect.
            m_Txt.transform.position = center;

            // The label goes to the pixel point closest to the piece center, so a piece whose
            // center falls outside its pixels, such as an L shape, still carries its label on
            // itself.
            Vector3 nearestPnt = Vector3.zero;
            float dist = float.PositiveInfinity;
            for(int i = 0;i < _pzl.LPnt.Count; i++)
            {
                var d = Vector3.Distance(_pzl.LPnt[i], center);
                if(d < dist)
                {
                    dist = d;
                    nearestPnt = _pzl.LPnt[i];
                }
            }
            nearestPnt.z = -1;
            m_Txt.transform.position = nearestPnt;
        }

        protected override Vector3 ComputeCAcheCenter()
        {
            // The filler's link line ends at the label.
            return m_Txt.transform.position;
        }
    }
}
