/*
 * A bar whose blocks stack along the row axis, all colored by the bar's length. After the base
 * fall logic, once the bar has stopped, each living block that is not moving drops one row on its
 * own if the cell below is free, so the blocks can separate.
 */
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.NoomTetris_MiniGame.Script {
	public class NTBarreVertical : NTBarreBase {

		/// <summary>
		/// The base receives a count of 1, and this loop adds the other nb - 1 blocks at rows i+1
		/// to i+nb-1 in column j.
		/// </summary>
		public NTBarreVertical(int i, int j, int nb, GameObject _Model, NTGrid _Grid, Color _col, IInstantiator instantiator) : base(i, j, 1, _Model, _Grid, _col, instantiator) {
			for (int ii = 1; ii < nb; ii++) {
				NTBlock block = new NTBlock(i + ii, j, _Model, NTColor.GetColorNoom(nb), _Grid, instantiator);
				m_LBlock.Add(block);
			}
		}

		protected override void DoPossibleFallAndImpact(bool WasMoving) {
			base.DoPossibleFallAndImpact(WasMoving);
			if (IsMoving()) {
				return;
			}
			for (int n = 0; n < m_LBlock.Count; n++) {
				if (m_LBlock[n].m_State != NTBlock.State.Alive) {
					continue;
				}
				if (m_LBlock[n].IsMoving()) {
					continue;
				}
				if (m_LBlock[n].DistToTarget() > 1.2f) {
					Debug.Log("DistToTarget = " + m_LBlock[n].DistToTarget());
				}

				int _XTarget = m_LBlock[n].GetTargetI() + 1;
				int _YTarget = m_LBlock[n].GetTargetJ();
				// Passing -1 as the asking bar means any occupied cell blocks the move, even one
				// held by this bar. The old cell is cleared before the new cell is written with
				// this bar's ID.
				if (m_Grid.IsPositionPossible(_XTarget, _YTarget, -1)) {
					int TargetXOld = m_LBlock[n].GetTargetI();
					m_Grid.WritePosition(TargetXOld, _YTarget, 0);

					m_LBlock[n].SetDeltaTarget(1, 0);
					m_Grid.WritePosition(_XTarget, _YTarget, m_IDNumber);
				}
			}
		}


	}
}
