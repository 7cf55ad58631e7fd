/*
 * Lets the child drag a ghost over the bond to pick a valuable. While dragging, the nearest
 * ModelTouch within 3 units of its render bounds is highlighted and its disk shows "?". A disk
 * closer than that touch wins instead. On release the same choice goes to NbrBondsSbx3.SelectNums.
 * Touches come from the controller's public list, so nothing happens before a model exists.
 */
using TalreLin.School.Activities.NumberBond2_Sandbox.Scripts;
using TalreLin.School.Core.Tools.Model;
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.NumberBond3_Sandbox
{
    public class XGhost : MonoBehaviour
    {
        [SerializeField]
        private Touchable m_Tch;
        [SerializeField]
        private NbrBondsSbx3 m_NbrBond;
        [SerializeField]
        private ModelMgrBase m_MdlMgr;

        void Start()
        {
            // The Touchable's drag callbacks drive all picking done by the ghost.
            m_Tch.m_DraggedEnd += DragEnd;
            m_Tch.m_Dragged += Dragged;
        }

        private void Dragged()
        {
            if (m_NbrBond.m_LMTouch != null && m_NbrBond.m_LMTouch.Count > 0)
            {
                for (int i = 0; i < m_NbrBond.m_LMTouch.Count; i++)
                {
                    // Every highlight is cleared first, so at most one touch ends up highlighted.
                    m_NbrBond.m_LMTouch[i].SetPointiMode(false);
                }

                ModelTouch MinDistTouch = null;

                // Only touches closer than 3 units qualify; MinDist then holds the best distance,
                // which a disk must beat.
                float MinDist = 3f;

                for (int i = 0; i < m_NbrBond.m_LMTouch.Count; i++)
                {
                    float Dist = DstToNums(m_NbrBond.m_LMTouch[i].m_Vlb.gameObject, transform.position);

                    if (Dist < MinDist)
                    {
                        MinDist = Dist;
                        MinDistTouch = m_NbrBond.m_LMTouch[i];
                    }
                }

                // Restores all disk numbers so a "?" from the previous drag update does not stay
                // on a disk no longer pointed at.
                m_NbrBond.UpdateDisksValue();

                BondDsp Nearest = null;
                // DistToDisk starts at 1000, so Nearest is non-null whenever the result beats
                // MinDist, which is at most 3.
                if (DistToDisk(ref Nearest) < MinDist)
                {
                    MinDistTouch = m_NbrBond.GetModelLinkToDisk(Nearest);
					Nearest.SetValue("?");
                }
				else if (MinDistTouch != null)
				{
					m_NbrBond.ShowQuestionMarkOnCorrespondingDisk(MinDistTouch.m_Vlb);
				}

                if (MinDistTouch != null)
                {
                    MinDistTouch.SetPointiMode(true);
                }
            }
        }

        /// <summary>
        /// Makes the same choice as Dragged without changing disk texts, then passes it to
        /// SelectNums; releasing far from everything selects nothing.
        /// </summary>
        private void DragEnd()
        {
            if (m_NbrBond.m_LMTouch != null && m_NbrBond.m_LMTouch.Count > 0)
            {
                for (int i = 0; i < m_NbrBond.m_LMTouch.Count; i++)
                {
                    m_NbrBond.m_LMTouch[i].SetPointiMode(false);
                }

                ModelTouch MinDistTouch = null;

                float MinDist = 3f;

                for (int i = 0; i < m_NbrBond.m_LMTouch.Count; i++)
                {
                    float Dist = DstToNums(m_NbrBond.m_LMTouch[i].m_Vlb.gameObject, transform.position);

                    if (Dist < MinDist)
                    {
                        MinDist = Dist;
                        MinDistTouch = m_NbrBond.m_LMTouch[i];
                    }
                }

                BondDsp Nearest = null;
                if (DistToDisk(ref Nearest) < MinDist)
                {
                    MinDistTouch = m_NbrBond.GetModelLinkToDisk(Nearest);
                }

                if (MinDistTouch != null)
                {
                    MinDistTouch.SetPointiMode(true);
                    m_NbrBond.SelectNums(MinDistTouch.m_Vlb);
                }
            }
        }

        private void DetectMinDistToBondDsp (ref BondDsp _Nearest, ref float _DistMin, BondDsp _Which)
        {
            // Distance is measured in the XY plane, since the conversion to Vector2 drops z.
            float Dist = Vector2.Distance(_Which.transform.position, transform.position);

            if (Dist < _DistMin)
            {
                _DistMin = Dist;
                _Nearest = _Which;
            }
        }

        /// <summary>
        /// Returns the smallest distance from the ghost to the main, left and right disks and
        /// writes the closest one to _Nearest.
        /// </summary>
        private float DistToDisk (ref BondDsp _Nearest)
        {
            float DistMin = 1000;

            DetectMinDistToBondDsp(ref _Nearest, ref DistMin, m_NbrBond.TextMain);
            DetectMinDistToBondDsp(ref _Nearest, ref DistMin, m_NbrBond.TextLeft);
            DetectMinDistToBondDsp(ref _Nearest, ref DistMin, m_NbrBond.TextRight);

            return DistMin;
        }

        /// <summary>
        /// Measures from _pos to the edge of _go's render bounds along the line toward the bounds
        /// center. Each edge this segment crosses gives a candidate at the crossing point written
        /// into Vec, and the shortest wins. Example: bounds centered at (0,0), 2 by 2, with pos
        /// (3,0) cross the right edge at (1,0), giving 2.
        /// </summary>
        protected virtual float DstToNums(GameObject _go, Vector3 _pos)
        {
            float DistMin = Mathf.Infinity;
            var bnds = GameObjectExtension.BoundsRender(_go);
            Vector2 Center = bnds.center;
            Vector2 Pos = _pos;

            Vector2 BottomLeft = new Vector2(bnds.min.x, bnds.min.y);
            Vector2 BottomRight = new Vector2(bnds.min.x + bnds.size.x, bnds.min.y);
            Vector2 TopLeft = new Vector2(bnds.min.x, bnds.min.y + bnds.size.y);
            Vector2 TopRight = new Vector2(bnds.min.x + bnds.size.x, bnds.min.y + bnds.size.y);

            Vector2 Vec = Vector2.zero;
            bool intersect = false;

            if (GeometryUtil.IntersectSegmentSegment(ref Vec, Pos, Center, BottomLeft, BottomRight))
            {
                DistMin = Mathf.Min(DistMin, Vector2.Distance(Pos, Vec));
                intersect = true;
            }
            if (GeometryUtil.IntersectSegmentSegment(ref Vec, Pos, Center, BottomLeft, TopLeft))
            {
                DistMin = Mathf.Min(DistMin, Vector2.Distance(Pos, Vec));
                intersect = true;
            }
            if (GeometryUtil.IntersectSegmentSegment(ref Vec, Pos, Center, TopRight, BottomRight))
            {
                DistMin = Mathf.Min(DistMin, Vector2.Distance(Pos, Vec));
                intersect = true;
            }
            if (GeometryUtil.IntersectSegmentSegment(ref Vec, Pos, Center, TopRight, TopLeft))
            {
                DistMin = Mathf.Min(DistMin, Vector2.Distance(Pos, Vec));
                intersect = true;
            }

            // With no crossing, pos lies inside the bounds, so it counts as distance 0.
            if (!intersect)
            {
                DistMin = 0f;
            }

            return DistMin;
        }
    }
}
