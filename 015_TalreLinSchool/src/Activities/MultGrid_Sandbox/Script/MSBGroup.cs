/*
 * Keeps one group of grid cells as a list of integer cell pairs and draws one sprite per cell,
 * cloned from a hidden child sprite. InitPosition starts the group, and ExtendPosition and
 * RemovePnt change it. Each change recomputes which cells touch, then resizes and offsets every
 * sprite so that touching cells read as one block. SetPanel and SetScale must run before
 * InitPosition, because the first layout already asks the panel for positions and uses the scale.
 */
namespace TalreLin.School.Activities.MultGrid_Sandbox.Script
{
    using System.Collections.Generic;
    using UnityEngine;

    public class MSBGroup : MonoBehaviour
    {
        private MSBP2Mgr m_P2Mgr = new MSBP2Mgr();

        private MSBPanelItem m_Panel;


        /// <summary>
        /// Static, so a SetScale call on any group changes the sizing of every group laid out
        /// afterwards.
        /// </summary>
        private static float m_ScaleBase;

        private SpriteRenderer m_SpriteModel;
        private List<SpriteRenderer> m_LSprite;

        ///////////////////////
        public class Neighbour
        {
            public bool NLeft, NRight, NUp, NDown;

            public void Clear() { NLeft = NRight = NUp = NDown = false; }
        }
        /// <summary>
        /// One entry per cell, matched by index to the cell list and to m_LSprite, and rebuilt by
        /// ComputeLNeighbour.
        /// </summary>
        public List<Neighbour> m_LNeighbour;



        /* Public API : Setter */
        public void InitPosition(int i, int j)
        {
            m_SpriteModel = transform.GetComponentInChildren<SpriteRenderer>();
            m_SpriteModel.gameObject.SetActive(false);
            m_LSprite = new List<SpriteRenderer>();

            m_P2Mgr.Init(i, j);

            m_LNeighbour = new List<Neighbour>();

            ComputeGraphicPosition();
        }

        public void ExtendPosition(Vector2 Pij)
        {
            // Rounds to the nearest cell, e.g. (2.6, 1.4) becomes (3, 1).
            ExtendPosition(Mathf.RoundToInt(Pij.x), Mathf.RoundToInt(Pij.y));
        }

        public void ExtendPosition(int i, int j)
        {
            // A cell already in the group is ignored, so this path never adds a duplicate.
            if (m_P2Mgr.PntIsInList(i, j))
                return;
            m_P2Mgr.Add(i, j);

            ComputeGraphicPosition();
        }



        public bool PgpIsInList(MSBP2Mgr.P2 _P)
        {
            return m_P2Mgr.PntIsInList(_P.i, _P.j);
        }


        public bool IsOnEmptySlot()
        {
            // Returns true as soon as any cell sits on a panel item whose state is Invisible; an
            // empty group returns false.
            for (int i = 0; i < m_P2Mgr.GetNb(); i++)
                if (m_Panel.GetItem(m_P2Mgr.GetPnt(i)).GetState() == MSBItem.State.Invisible)
                    return true;

            return false;
        }
        public void RemovePnt(MSBP2Mgr.P2 _P)
        {
            for (int i = 0; i < m_P2Mgr.GetNb(); i++)
            {
                // Only the first matching cell is removed, and the layout is rebuilt so the
                // sprites follow the shifted cell indices.
                if (MSBP2Mgr.P2.AreEquals(_P, m_P2Mgr.GetPnt(i)))
                {
                    m_P2Mgr.RemoveAt(i);
                    ComputeGraphicPosition();
                    break;
                }
            }
        }



        /// <summary>
        /// Count
        /// </summary>
        /// <returns>The number of pieces in the group</returns>
        public int GetNb()
        {
            return m_P2Mgr.GetNb();
        }

         

        public bool ComputeIsARect()
        {
            return m_P2Mgr.ComputeIsARect();
        }
        /// <summary>
        /// Get the width and height of the group as text
        /// </summary>
        /// <returns></returns>
        public string GetTextPanelGroups()
        {
            // Width and height come from the cell manager, e.g. "3 * 2".
            return m_P2Mgr.GetWidth().ToString() + " * " + m_P2Mgr.GetHeight().ToString();
        }

        public string GetTextPanelTotalInGroups(int _PrecVal)
        {
            // Running-total line, e.g. _PrecVal 4 with 6 cells gives "4 + 6 = 10".
            return _PrecVal.ToString() + " + " + GetNb().ToString() + " = " + (_PrecVal + GetNb()).ToString();
        }



        public void SetPanel(MSBPanelItem _Panel)
        {
            m_Panel = _Panel;
        }
        public void SetScale(float _sc)
        {
            m_ScaleBase = _sc;
        }


        public void ComputeLNeighbour()
        {
            // Grows or shrinks the list to one entry per cell, then resets every flag before the
            // pairwise pass.
            if (m_LNeighbour.Count > m_P2Mgr.GetNb())
                while (m_LNeighbour.Count > m_P2Mgr.GetNb())
                    m_LNeighbour.RemoveAt(m_LNeighbour.Count - 1);
            else if (m_LNeighbour.Count < m_P2Mgr.GetNb())
                while (m_LNeighbour.Count < m_P2Mgr.GetNb())
                    m_LNeighbour.Add(new Neighbour());

            for (int iNb = 0; iNb < m_P2Mgr.GetNb(); iNb++)
            {
                m_LNeighbour[iNb].Clear();
            }

            // Each unordered pair is compared once and the flag is set on both sides, so n cells
            // cost n(n-1)/2 checks.
            for (int iNb = 0; iNb < m_P2Mgr.GetNb(); iNb++)
            {
                for (int jNb = iNb + 1; jNb < m_P2Mgr.GetNb(); jNb++)
                {
                    MSBP2Mgr.P2 P1 = m_P2Mgr.GetPnt(iNb);
                    MSBP2Mgr.P2 P2 = m_P2Mgr.GetPnt(jNb);
                    // Same i with j differing by one sets Up/Down; same j with i differing by one
                    // sets Left/Right; diagonal or distant pairs set nothing. E.g. P1 (2,5) and P2
                    // (2,4) give P1 NDown and P2 NUp.
                    if (P1.i == P2.i)
                    {
                        if (P1.j == P2.j + 1)
                        {
                            m_LNeighbour[iNb].NDown = true;
                            m_LNeighbour[jNb].NUp = true;
                        }
                        if (P1.j == P2.j - 1)
                        {
                            m_LNeighbour[iNb].NUp = true;
                            m_LNeighbour[jNb].NDown = true;
                        }
                        continue;
                    }
                    if (P1.j == P2.j && P1.j == P2.j)
                    {
                        if (P1.i == P2.i + 1)
                        {
                            m_LNeighbour[iNb].NLeft = true;
                            m_LNeighbour[jNb].NRight = true;
                        }
                        if (P1.i == P2.i - 1)
                        {
                            m_LNeighbour[iNb].NRight = true;
                            m_LNeighbour[jNb].NLeft = true;
                        }
                        continue;
                    }
                }
            }
        }

        private void ScaleAndPosFromNeighbour(ref Vector3 Sc, ref Vector3 Pos, Neighbour Nhb)
        {
            // Trace with base 1. No neighbour on either side of an axis gives scale 0.85 and no
            // shift, and neighbours on both sides give 1 and no shift. One side gives (0.85+1)/2 =
            // 0.925 and DecalWidth -0.075, so the sprite shifts 0.0375 toward the neighbour (+x
            // for NRight, +y for NUp).
            float DecalScale = m_ScaleBase * 0.85F;

            if (Nhb.NRight == Nhb.NLeft)
            {
                Pos.x = 0;
                Sc.x = (Nhb.NRight) ? m_ScaleBase : DecalScale;
            }
            if (Nhb.NRight != Nhb.NLeft)
            {
                Sc.x = (DecalScale + m_ScaleBase) * 0.5F;
                float DecalWidth = Sc.x - m_ScaleBase;
                Pos.x = ((Nhb.NRight) ? -DecalWidth : DecalWidth) * 0.5F;
            }

            if (Nhb.NUp == Nhb.NDown)
            {
                Pos.y = 0;
                Sc.y = (Nhb.NUp) ? m_ScaleBase : DecalScale;
            }
            if (Nhb.NUp != Nhb.NDown)
            {
                Sc.y = (DecalScale + m_ScaleBase) * 0.5F;
                float DecalHeight = Sc.y - m_ScaleBase;
                Pos.y = ((Nhb.NUp) ? -DecalHeight : DecalHeight) * 0.5F;
            }
        }

        public void ComputeGraphicPosition()
        {
            /* Clean Group */
            while (m_LSprite.Count > m_P2Mgr.GetNb())
            {
                // The list only shrinks at its end; after a RemovePnt the remaining sprites are
                // just repositioned for the shifted cells below.
                Destroy(m_LSprite[m_LSprite.Count - 1]);
                m_LSprite.RemoveAt(m_LSprite.Count - 1);
            }
            // With no cells there is nothing to place, and the neighbour list is left as it was.
            if (m_P2Mgr.GetNb() == 0)
            {
                return;
            }

            ComputeLNeighbour();

            while (m_LSprite.Count < m_P2Mgr.GetNb())
            {
                // Clones are parented beside the template and activated, since the template itself
                // was deactivated in InitPosition.
                SpriteRenderer Sr = Instantiate(m_SpriteModel);
                m_LSprite.Add(Sr);

                Sr.transform.parent = m_SpriteModel.transform.parent;
                Sr.transform.localScale = new Vector3(m_ScaleBase, m_ScaleBase, 1);
                Sr.gameObject.SetActive(true);
            }

            for (int i = 0; i < m_P2Mgr.GetNb(); i++)
            {
                MSBP2Mgr.P2 P = m_P2Mgr.GetPnt(i);
                Vector3 Pos = m_Panel.ComputePos(P.i, P.j);
                Pos.z = -3;
                // Sc starts at one so z scale stays 1, while x and y come entirely from
                // ScaleAndPosFromNeighbour.
                Vector3 Sc = Vector3.one;
                Vector3 DecalPos = Vector3.zero;
                ScaleAndPosFromNeighbour(ref Sc, ref DecalPos, m_LNeighbour[i]);

                m_LSprite[i].transform.localPosition = Pos + DecalPos;
                m_LSprite[i].transform.localScale = Sc;
            }
        }
    }
}
