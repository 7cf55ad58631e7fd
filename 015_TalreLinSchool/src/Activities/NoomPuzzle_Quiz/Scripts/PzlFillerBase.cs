/*
 * Handles dropping number objects onto puzzle pieces. Each LateUpdate, while a puzzle is set, it
 * reads the touch manager's current touchable. When that touchable's root is a ValuableBase, it
 * finds the nearest open piece within m_DstMin, shows a link line to that piece's cache, and may
 * turn Nums values to match a wide piece. On ClickUp over a piece whose Value equals the object's
 * IntValue, it fills the piece, fires m_EvtPzlPFilled and destroys the object. The tracked object,
 * piece, touchable and the hook and rotate flags are shared by Compute, Rotate and Reset, and
 * Reset clears them all.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Tools.Pipes;
using TalreLin.School.Core.Valuables.Scripts;
using UnityEngine;
using VALROVIA.Core.Math;
using Zenject;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public class PzlFillerBase : MonoBehaviour, IPzlFiller
    {
        #region FIELDS

        PuzzleBase m_CurrentPzl;
        [Inject] protected MultiTouchMgr m_TchMgr;
        protected PuzzlePieceBase m_NearestPzlP;
        protected GameObject m_CurrentGO;
        protected ValuableBase m_CurrentVlb;
        protected Touchable m_CurrentTch;

        /// <summary>
        /// Drop range in world units from the dragged object's center to a piece's bounds edge;
        /// only pieces nearer than this are candidates.
        /// </summary>
        [SerializeField] protected float m_DstMin = 3;
        [SerializeField] protected bool m_AllowRotate = true;
        public PuzzleLink m_PzlLk;

        /// <summary>
        /// Set once a piece is picked for the current drag; a release without a fill then triggers
        /// cleanup and Reset.
        /// </summary>
        protected bool m_Hooked;
        /// <summary>
        /// True only when rotation is allowed and the dragged valuable is a Nums; Rotate does
        /// nothing otherwise.
        /// </summary>
        protected bool m_Rotate;

        public EventVlb m_EvtPzlPFilled;
        #endregion

        public void SetPzl(PuzzleBase _pzl ) => m_CurrentPzl = _pzl;

        #region Body
        protected virtual void Compute()
        {
            if (m_CurrentPzl != null)
            {
                //On navigue sur le stage
                //+On cherche le nearest puzzle piece + Link visible
                //+Au tap on verifie si on peut le valider

                if (m_TchMgr.CurrentTouchable != null)
                {
                    // Accepts the object already tracked or any root carrying a ValuableBase; all
                    // other touchables are ignored.
                    if ((m_CurrentGO != null && m_TchMgr.CurrentTouchable.GetRoot() == m_CurrentGO) || m_TchMgr.CurrentTouchable.GetRoot().IsTypeOf<ValuableBase>())
                    {
                        var nGO = m_TchMgr.CurrentTouchable.GetRoot();
                        // Switching to a different object refreshes the cached ValuableBase.
                        if(m_CurrentGO == null || nGO != m_CurrentGO)
                        {
                            m_CurrentGO = nGO;
                            m_CurrentVlb = nGO.GetComponent<ValuableBase>();
                        }
                        //Compute Current Position
                        Vector3 pos = nGO.BoundsRender(true).center;

                        //Get Nearest Pzzle Piece
                        var nextPzl = GetNearestPiece_LL(m_CurrentPzl, pos);

                        // The object has left every piece's range, so the link is hidden and the
                        // object is turned upright.
                        if(nextPzl == null && m_NearestPzlP != null)
                        {
                            m_NearestPzlP = null;
                            m_PzlLk.SetVisible(false);
                            Rotate(m_CurrentVlb, 0);
                        }
                        else if (nextPzl != null && nextPzl != m_NearestPzlP)
                        {
                            if (m_AllowRotate)
                            {
                                m_Rotate = m_CurrentVlb is Nums;
                            }


                            m_Hooked = true;
                            // Stored before the Rotate calls below, because Rotate reads
                            // m_CurrentTch as the Dragable whose offset it changes.
                            m_CurrentTch = m_TchMgr.CurrentTouchable;
                            m_PzlLk.SetVisible(true);
                            m_NearestPzlP = nextPzl;
                            var pBne = m_NearestPzlP.gameObject.BoundsRender(true);

                            // A piece wider than tall turns the object 270 degrees; a tall piece
                            // leaves it upright.
                            if (pBne.size.x > pBne.size.y)
                            {
                                Rotate(m_CurrentVlb, 90*3);
                            }
                            else
                            {
                                Rotate(m_CurrentVlb, 0);
                            }
                        }

                        //Validation
                        if (m_TchMgr.CurrentState == MultiTouchMgr.TouchState.ClickUp)
                        {
                            if (m_NearestPzlP != null && m_CurrentVlb != null)
                            {
                                // Besides the value match, the object's root must have no parent
                                // at release.
                                if(m_NearestPzlP.Value == m_CurrentVlb.IntValue && m_TchMgr.CurrentTouchable != null && m_TchMgr.CurrentTouchable.GetRoot().transform.parent == null)
                                {
                                    Rotate(m_CurrentVlb, 0);
                                    m_EvtPzlPFilled?.Invoke(m_CurrentVlb);
                                    m_NearestPzlP.Filed();
                                    // Rotation is undone and the event fired before the object is
                                    // destroyed; Reset then clears the references, so the link
                                    // step below does not touch the destroyed object.
                                    DestroyImmediate(m_CurrentGO);
                                    Reset();
                                }
                            }
                          
                        }
                    }

                }

                // No touch this frame after a hook means the drag ended without a fill.
                if(m_Hooked && m_TchMgr.CurrentTouchable == null)
                {
                    if (m_AllowRotate && m_Rotate && m_CurrentVlb != null)
                    {
                        if (m_CurrentGO.transform.rotation.eulerAngles.z  != 0)
                        {
                            Rotate(m_CurrentVlb, 0);
                            // Undoes the shift that Rotate's pivot gave the position. Turning 270
                            // degrees about a point Value/2 above the object moves it by
                            // (-Value/2, +Value/2); with Value 4 that is (-2, 2), and this line
                            // adds back (2, -2).
                            m_CurrentGO.transform.position += new Vector3(m_CurrentVlb.Value * 0.5f, -m_CurrentVlb.Value * 0.5f);
                        }
                    }

                    Reset();
                }
            }

            // While the link is visible, it is redrawn each frame from the object's center to the
            // piece's cache center.
            if (m_CurrentGO != null && m_NearestPzlP != null)
            {
                if (m_PzlLk.IsVisible)
                {
                    Vector3 start = m_CurrentGO.BoundsRender(true).center;
                    m_PzlLk.Compute_LL(start, m_NearestPzlP.CurrentCache.CacheCenter);

                }
            }


        }

        /// <summary>
        /// Runs Compute once per frame, after all Update calls of that frame.
        /// </summary>
        private void LateUpdate()
        {
            Compute();
        }

        protected virtual void Reset()
        {
            m_CurrentTch = null;
            m_NearestPzlP = null;
            m_CurrentGO = null;
            m_CurrentVlb = null;
            m_PzlLk.SetVisible(false);
            m_Hooked = false;
            m_Rotate = false;
        }

        /// <summary>
        /// Skips unfillable and already filled pieces, keeps the first piece on a tie, and returns
        /// null when no piece is nearer than m_DstMin.
        /// </summary>
        protected virtual PuzzlePieceBase GetNearestPiece_LL(PuzzleBase _pzl, Vector3 _pos)
        {
            PuzzlePieceBase ret = null;
            if (_pzl != null)
            {
                var lPzP = _pzl.LPieces;
                float cDst = float.PositiveInfinity;
                for (int i = 0; i < lPzP.Count; i++)
                {
                    if (lPzP[i].m_IsFillable)
                    {
                        if (lPzP[i].IsField == false)
                        {
                            var dst = DstToPzlP(lPzP[i], _pos);
                            if (dst < m_DstMin && dst < cDst)
                            {
                                ret = lPzP[i];
                                cDst = dst;
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Works in x and y only: the result is the distance from the drag point to where the
        /// segment toward the bounds center crosses a bounds edge. With bounds centered at (0,0),
        /// size 2 by 2, and a drag point at (3,0), the segment meets the right edge at (1,0),
        /// giving 2.
        /// </summary>
        protected virtual float DstToPzlP(PuzzlePieceBase _pzl, Vector3 _pos)
        {
            float ret = float.PositiveInfinity;
            var b = _pzl.gameObject.BoundsRender(true);

            Vector2 cPt = b.center;
            Vector2 dragPt = _pos;
            Vector2 bMin = new Vector2(b.min.x, b.min.y);
            Vector2 bMindx = new Vector2(b.min.x + b.size.x, b.min.y);
            Vector2 bMindy = new Vector2(b.min.x, b.min.y + b.size.y);
            Vector2 bMaxdx = new Vector2(b.min.x + b.size.x, b.min.y + b.size.y);

            Vector2 intersection = Vector2.zero;
            bool intersect = false;
            // The four tests cover the bottom, left, right and top edges, and the smallest
            // crossing distance is kept.
            if (GeometryUtil.IntersectSegmentSegment(ref intersection, dragPt, cPt, bMin, bMindx))
            {
                ret = Mathf.Min(ret, Vector2.Distance(dragPt, intersection));
                intersect = true;
            }
            if (GeometryUtil.IntersectSegmentSegment(ref intersection, dragPt, cPt, bMin, bMindy))
            { ret = Mathf.Min(ret, Vector2.Distance(dragPt, intersection)); intersect = true; }
            if (GeometryUtil.IntersectSegmentSegment(ref intersection, dragPt, cPt, bMaxdx, bMindx))
            { ret = Mathf.Min(ret, Vector2.Distance(dragPt, intersection)); intersect = true; }
            if (GeometryUtil.IntersectSegmentSegment(ref intersection, dragPt, cPt, bMaxdx, bMindy))
            { ret = Mathf.Min(ret, Vector2.Distance(dragPt, intersection)); intersect = true; }

            // If no crossing is reported, the drag point lies inside the bounds and the distance
            // is zero.
            if (intersect == false) { ret = 0f; }

            return ret;
        }

        #endregion
        /// <summary>
        /// Expects m_CurrentTch to be a Dragable whenever m_Rotate is set.
        /// </summary>
        void Rotate(ValuableBase _n , float _z)
        {
            if (m_Rotate)
            {
                var tch = m_CurrentTch as Dragable;
                if (_z == 0)
                {
                    // Upright: the rotation and the drag offset are cleared together.
                    _n.transform.rotation = Quaternion.identity;
                    tch.m_DecalPos = Vector3.zero;
                }
                else
                {
                    // Skips if already at that angle. Otherwise it starts from identity so turns
                    // do not stack, pivots about a point Value/2 above the position, and sets the
                    // drag offset to (-Value/2, Value/2), the same shift the pivot gives the
                    // position.
                    if (_n.transform.rotation.eulerAngles.z != _z)
                    {
                        tch.m_DecalPos = Vector3.zero;

                        _n.transform.rotation = Quaternion.identity;
                        _n.transform.RotateAround(_n.transform.position + new Vector3(0, _n.Value * 0.5f, 0f), Vector3.forward, _z);
                        tch.m_DecalPos = new Vector3(-_n.Value * 0.5f, _n.Value * 0.5f, 0f);
                    }
                }
            }
        }

    }
}
