/*
 * Sizes a display to the piece's longer side, lays it along that side and slightly enlarges the
 * cache root; CacheCenter comes from the display.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.Nums.Scripts;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    /// <summary>
    /// To use with Pointi.rod pzl
    /// </summary>
    public class PzlPieceCachePti : PzlPieceCacheBase
    {
        [SerializeField] PointiRodDsp m_PtiDsp;
        public override void Compute(PuzzlePieceBase _pzl)
        {
            var bnds = _pzl.PzlPiece.BoundsRender(true);
            var l = Mathf.Max(bnds.size.x, bnds.size.y);

            m_PtiDsp.SetSize(l);

            m_PtiDsp.transform.position = bnds.center;
            Vector3 v1 = m_PtiDsp.transform.localPosition;
            v1.z = -1;

            // Wide pieces turn the display -90 degrees and shift it half the length along x; tall
            // pieces stay upright and shift along y.
            if (bnds.size.x > bnds.size.y)
            {
                m_PtiDsp.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));

                v1.x -= l * 0.5f;
            }
            else
            {
                m_PtiDsp.transform.localRotation = Quaternion.identity;
                v1.y -= l * 0.5f;
            }
            m_PtiDsp.transform.localPosition = v1;

            // Each axis grows by 0.06 world units in total: a 5 by 1 piece gets scale 1.012 by
            // 1.06, giving 5.06 by 1.06.
            var v = Vector3.one;
            v.x += 0.06f / bnds.size.x;
            v.y += 0.06f / bnds.size.y;

            _pzl.RootCache.transform.localScale = v;
        }

        protected override Vector3 ComputeCAcheCenter()
        {
            return m_PtiDsp.Center();
        }
    }
}
