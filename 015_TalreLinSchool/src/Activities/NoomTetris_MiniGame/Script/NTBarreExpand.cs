/*
 * A one-block piece that shows a count and a direction arrow while it falls, then on landing
 * spreads into that many blocks along its row in the arrow's direction. Rotation flips the arrow
 * until the piece lands. A spawned block whose cell is refused stays on the anchor's cell and
 * schedules an explosion. When the explosion comes due, UpdateMovement kills every block, asks
 * ScNoomTetris to create one single bar per block and clears the piece from the grid.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NoomTetris_MiniGame.Script
{
    public class NTBarreExpand : NTBarreBase
    {
        /// <summary>
        /// Total width after opening, including the anchor block; it is also shown as text and
        /// chooses the spawned blocks' colour.
        /// </summary>
        private int m_NbToExpand;
        private bool m_OnRight;
        private bool m_HasBeenOpened;
        GameObject m_Model;
        /// <summary>
        /// Set when a spawned block could not take its cell; m_TimeExplosion is the Time.time after
        /// which UpdateMovement carries out the explosion.
        /// </summary>
        private bool m_MustExplode;
        private float m_TimeExplosion;
        private IInstantiator instantiator;

        /// <summary>
        /// Passes 1 as nb to the base, so only the anchor block exists, built from _ModelExpand;
        /// _Model is kept for the blocks spawned on opening.
        /// </summary>
        public NTBarreExpand(int i, int j, int nb, bool _OnRight, GameObject _Model, GameObject _ModelExpand, NTGrid _Grid, Color _col, IInstantiator instantiator) : base(i, j, 1, _ModelExpand, _Grid, _col, instantiator)
        {
            m_NbToExpand = nb;
            m_OnRight = _OnRight;
            m_HasBeenOpened = false;
            m_Model = _Model;
            m_MustExplode = false;
            m_LBlock[0].m_GameObject.transform.GetComponentInChildren<TextMesh>().text = m_NbToExpand.ToString();

            UpdateVisual();
            this.instantiator = instantiator;
        }

        public override void UpdateMovement()
        {
            base.UpdateMovement();
            if (m_MustExplode && Time.time > m_TimeExplosion)
            {
                m_MustExplode = false;
                for (int i = 0; i < m_LBlock.Count; i++)
                {
                    m_LBlock[i].m_State = NTBlock.State.Dead;
                    m_LBlock[i].m_GameObject.transform.localScale = Vector3.zero;
                    // Called inside the loop, so one new single bar is requested per block: an
                    // opened width-5 piece produces five.
                    ScNoomTetris.Inst.CreateBarreOne();
                }
                m_Grid.ClearNumber(m_IDNumber);
            }
        }

        public override void DoImpact()
        {
            base.DoImpact();
            // Later impacts only run the base landing, so the piece opens once.
            if (m_HasBeenOpened)
                return;

            m_HasBeenOpened = true;
            m_LBlock[0].m_GameObject.transform.GetComponentInChildren<TextMesh>().gameObject.SetActive(false);
            m_LBlock[0].m_GameObject.transform.Find("ArrowLeft").gameObject.SetActive(false);
            m_LBlock[0].m_GameObject.transform.Find("ArrowRight").gameObject.SetActive(false);

            m_MustExplode = false;
            
            // Starts at 1 because the anchor is block 0. Each new block begins on the anchor's
            // cell and is shifted i columns; a width-4 piece opening to the right tries offsets
            // +1, +2 and +3.
            for (int i = 1; i < m_NbToExpand; i++)
            {
                var Block = new NTBlock(m_LBlock[0].GetTargetI(), m_LBlock[0].GetTargetJ(), m_Model, NTColor.GetColorNoom(m_NbToExpand), m_Grid, instantiator);
                int targetX, targetY;
                targetX = Block.GetTargetI();
                targetY = Block.GetTargetJ() + i * (m_OnRight ? 1 : -1);
                // Added to the list whether or not its cell is free; a refused block keeps the
                // anchor's target and writes nothing to the grid.
                m_LBlock.Add(Block);
                
                if (m_Grid.IsPositionPossible(targetX, targetY, m_IDNumber))
                {
                    Block.SetDeltaTarget(0, i * (m_OnRight ? 1 : -1));
                    m_Grid.WritePosition(Block.GetTargetI(), Block.GetTargetJ(), m_IDNumber);
                }
                else
                {
                    m_MustExplode = true;
                    // Later refusals overwrite this value, so the last refused offset decides it:
                    // refusals at i=2 and i=3 give Time.time + 0.4.
                    m_TimeExplosion = Time.time + i * 0.05f + 0.25f;
                }
            }
            if (m_MustExplode)
            {
                // Passes a time one second after the explosion to ScNoomTetris.BlockCreationUntil.
                ScNoomTetris.Inst.BlockCreationUntil(m_TimeExplosion + 1f);
            }
            // Rewrites the anchor's cell after the spawned blocks have been placed.
            m_Grid.WritePosition(m_LBlock[0].GetTargetI(), m_LBlock[0].GetTargetJ(), m_IDNumber);
        }

        /// <summary>
        /// The direction can change only before opening; afterwards rotation orders do nothing.
        /// </summary>
        public override void ReceiveOrderRotate()
        {
            if(m_HasBeenOpened == false)
            {
                m_OnRight = !m_OnRight;
                UpdateVisual();
            }
        }

        private void UpdateVisual()
        {
            if (m_OnRight)
            {
                m_LBlock[0].m_GameObject.transform.Find("ArrowLeft").gameObject.SetActive(false);
                m_LBlock[0].m_GameObject.transform.Find("ArrowRight").gameObject.SetActive(true);
            }
            else
            {
                m_LBlock[0].m_GameObject.transform.Find("ArrowLeft").gameObject.SetActive(true);
                m_LBlock[0].m_GameObject.transform.Find("ArrowRight").gameObject.SetActive(false);
            }
        }
    }
}
