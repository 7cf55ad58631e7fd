/*
 * Models a falling piece as a list of NTBlock cells on an NTGrid, where each grid cell holds the
 * ID of the piece occupying it and writing 0 frees a cell. The owner calls UpdateMovement
 * repeatedly. Blocks advance toward their target cells, and once all have arrived the piece either
 * steps one row down (i increases) or, if that row is blocked right after a move, is marked as
 * landed through DoImpact. Sideways and fast-fall orders change targets or speed between updates.
 * DestroyLine and ClearAll mark blocks dead so that later updates remove them from the list.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NoomTetris_MiniGame.Script
{
    /// <summary>
    /// Base shape: a single horizontal row of nb blocks at row i, in columns j to j+nb-1.
    /// Subclasses add blocks or override landing and rotation.
    /// </summary>
    public class NTBarreBase
    {
        protected List<NTBlock> m_LBlock = new List<NTBlock>();
        protected NTGrid m_Grid;
        /// <summary>
        /// Value this piece writes into the grid cells it occupies; ClearNumber and the movement
        /// checks identify the piece's cells by it.
        /// </summary>
        protected int m_IDNumber;
        /// <summary>
        /// Normal fall speed; m_SpeedMax replaces it while m_FallFast is set.
        /// </summary>
        private float m_Speed = 2f;
        private float m_SpeedMax = 20f;
        private bool m_FallFast;
        /// <summary>
        /// Set by DoImpact and never cleared here; once it is set, sideways orders are ignored.
        /// </summary>
        private bool m_HasDoneImpact;
        /// <summary>
        /// Shared by every bar, so IDs differ across pieces; starting at 1 keeps them apart from
        /// the 0 written to free a cell.
        /// </summary>
        protected static int count = 1;

        public NTBarreBase(int i, int j, int nb, GameObject _Model, NTGrid _Grid, Color _col, IInstantiator instantiator)
        {
            for(int k = 0; k < nb; k++)
            {
                var Block = new NTBlock(i, j + k, _Model, _col, _Grid, instantiator);
                m_LBlock.Add(Block);
            }
            m_Grid = _Grid;
            // Post-increment: the first bar gets ID 1, the next 2, and so on.
            m_IDNumber = count++;
        }

        public virtual void UpdateMovement()
        {
            float _speed = m_Speed;
            if (m_FallFast)
                _speed = m_SpeedMax;

            // Sampled before the blocks advance, so DoPossibleFallAndImpact can tell a piece that
            // just finished a move from one already at rest; only the first kind triggers an
            // impact.
            bool wasMoving = IsMoving();
            for (int idblock = 0; idblock < m_LBlock.Count; idblock++)
            {
                // Second argument is three times the fall speed: 6 normally, 60 when falling fast.
                m_LBlock[idblock].Update(_speed, _speed*3);
            }


            DoPossibleFallAndImpact(wasMoving);
            // The break means at most one dead block is removed per call; with several dead
            // blocks, each later update removes another. It also prevents indexing past an element
            // shifted by RemoveAt.
            for (int idBlock = 0; idBlock < m_LBlock.Count; idBlock++)
            {
                if(m_LBlock[idBlock].m_State == NTBlock.State.Dead)
                {
                    m_LBlock[idBlock].DestroyGameObject();
                    m_LBlock.RemoveAt(idBlock);
                    break;
                }
            }

        }

        public virtual bool HasDoneImpact()
        {
            return m_HasDoneImpact;
        }

        public virtual bool IsMoving()
        {
            for (int i = 0; i < m_LBlock.Count; i++)
            {
                if (m_LBlock[i].IsMoving())
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Acts only once every block has reached its target. A free row below becomes the new
        /// target. If that row is blocked and the piece was moving at the start of this update, it
        /// lands. A piece that was already still and blocked does nothing, so DoImpact is not
        /// repeated on every update.
        /// </summary>
        protected virtual void DoPossibleFallAndImpact(bool WasMoving)
        {
            if (!IsMoving())
            {
                if (IsPossibleMovement(1, 0))
                {
                    SetDeltaTarget(1, 0);
                }
                else
                {
                    if (WasMoving)
                    {
                        DoImpact();
                    }
                }
            }
        }
        /// <summary>
        /// Tests the target cells, not the drawn positions, of alive blocks shifted by (di, dj); di
        /// is the row step and dj the column step. The piece's own ID is passed to the grid check.
        /// Dead blocks are ignored.
        /// </summary>
        public virtual bool IsPossibleMovement(int di, int dj)
        {
            for (int i = 0; i < m_LBlock.Count; i++)
            {
                if(m_LBlock[i].m_State == NTBlock.State.Alive)
                {
                    int targetX = m_LBlock[i].GetTargetI() + di;
                    int targetY = m_LBlock[i].GetTargetJ() + dj;
                    if (!m_Grid.IsPositionPossible(targetX, targetY, m_IDNumber))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Two passes: all old cells are erased before any new cell is written. When a three-block
        /// bar moves right, block k's new cell is block k+1's old one. Erasing and writing block by
        /// block would let block k+1 wipe the cell that block k had just claimed.
        /// </summary>
        public virtual void SetDeltaTarget(int di, int dj)
        {
            for (int i = 0; i < m_LBlock.Count; i++)
            {//Efface sa trace sur la grille
                if (m_LBlock[i].m_State == NTBlock.State.Alive)
                {
                    int posX, posY;
                    posX = m_LBlock[i].GetTargetI();
                    posY = m_LBlock[i].GetTargetJ();
                    m_Grid.WritePosition(posX, posY, 0);
                }
            }
            for (int i = 0; i < m_LBlock.Count; i++)
            {
                if (m_LBlock[i].m_State == NTBlock.State.Alive)
                {
                    m_LBlock[i].SetDeltaTarget(di, dj);
                    int newPosX, newPosY;
                    newPosX = m_LBlock[i].GetTargetI();
                    newPosY = m_LBlock[i].GetTargetJ();
                    m_Grid.WritePosition(newPosX, newPosY, m_IDNumber);
                }
            }
        }

        /// <summary>
        /// direction is the column delta, e.g. -1 or 1. The order is dropped silently if the piece
        /// has landed or any target cell is refused.
        /// </summary>
        public virtual void ReceiveOrderGoSideway(int direction)
        {
            if(m_HasDoneImpact == false)
            {
                if(IsPossibleMovement(0, direction))
                {
                    SetDeltaTarget(0, direction);
                }
            }
        }

        /// <summary>
        /// Does nothing here; NTBarreExpand overrides it.
        /// </summary>
        public virtual void ReceiveOrderRotate()
        {

        }

        /// <summary>
        /// Only switches the speed used by later UpdateMovement calls.
        /// </summary>
        public virtual void ReceiveOrderGoFast(bool _b)
        {
            m_FallFast = _b;
        }

        /// <summary>
        /// Frees the grid cell and kills each alive block whose target row is i. The blocks stay in
        /// the list until UpdateMovement removes them.
        /// </summary>
        public virtual void DestroyLine(int i)
        {
            for(int j = m_LBlock.Count -1; j >= 0; j--)
            {
                if(m_LBlock[j].m_State == NTBlock.State.Alive)
                {
                    if(m_LBlock[j].GetTargetI() == i)
                    {
                        int target_j = m_LBlock[j].GetTargetJ();
                        m_Grid.WritePosition(i, target_j, 0);
                        m_LBlock[j].Die();
                    }
                }
            }
        }

        /// <summary>
        /// Kills every block without touching the grid; ClearGrid frees the cells.
        /// </summary>
        public virtual void ClearAll()
        {
            for (int idblock = m_LBlock.Count - 1; idblock >= 0; idblock--)
            {
                m_LBlock[idblock].Die();
            }
        }

        /// <summary>
        /// True only after UpdateMovement has removed every block, which takes one update per dead
        /// block.
        /// </summary>
        public virtual bool IsEmpty()
        {
            return m_LBlock.Count == 0;
        }

        public virtual void ClearGrid()
        {
            m_Grid.ClearNumber(m_IDNumber);
        }

        /// <summary>
        /// Wipes every cell holding this ID, then resets each alive block's target and writes the
        /// resulting cells back under the same ID, so the grid matches the reset targets.
        /// </summary>
        public virtual void DoImpact()
        {
            m_HasDoneImpact = true;
            ClearGrid();
            for (int i = 0; i < m_LBlock.Count; i++)
            {
                if(m_LBlock[i].m_State == NTBlock.State.Alive)
                {
                    m_LBlock[i].ResetTarget();
                    int posX, posY;
                    posX = m_LBlock[i].GetTargetI();
                    posY = m_LBlock[i].GetTargetJ();
                    m_Grid.WritePosition(posX, posY, m_IDNumber);
                }
            }

        }

    }
}
