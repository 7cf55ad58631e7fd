/*
 * Decides whether a group of adjacent valuables forms a valid two-bar model in which one bar holds
 * a single X block. The inherited base calls ModelIsRight on each candidate group. The valuables
 * are split into columns or lines according to m_VerticalModels. The two bars must then have equal
 * sums and must start and end at the same rounded coordinate. The other blocks must all implement
 * IModelBlock and share one IsVertical value.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using JetBrains.Annotations;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Model {
    public class ModelManager : ModelMgrBase {
		protected override bool ModelIsRight(List<ValuableBase> _lVlb) {
			bool answer = false;

			// Columns are grouped when models are vertical and lines otherwise, and every later
			// check then uses y or x to match.
			Dictionary<int, List<ValuableBase>> _dcol = null;
			if (m_VerticalModels) {
				_dcol = ModelUtils.ComputeDCol(_lVlb);
			}
			else {
				_dcol = ModelUtils.ComputeDLines(_lVlb);
			}
			
			List<int> lColIdx = ModelUtils.GetLColIdx(_dcol);

			// The group needs more than two valuables, exactly two groups and exactly one X across
			// both. Anything else returns false without further checks.
			if (_lVlb.Count > 2 && lColIdx.Count == 2
				&& CountPointi(_dcol[lColIdx[0]]) + CountPointi(_dcol[lColIdx[1]]) == 1) {

				// The two sums are compared as ints, so the bars must add up to the same whole
				// total.
				int firstSum = ModelUtils.SumLVlb(_dcol[lColIdx[0]]);
				int secondSum = ModelUtils.SumLVlb(_dcol[lColIdx[1]]);

				ValuableBase lastVlb1 = _dcol[lColIdx[1]][_dcol[lColIdx[1]].Count - 1];
				ValuableBase lastVlb0 = _dcol[lColIdx[0]][_dcol[lColIdx[0]].Count - 1];
				
				ValuableBase x = null;
				// Exactly one X exists at this point, so this loop always finds it, checking the
				// first group before the second.
				for (int i = 0; i < lColIdx.Count; i++) {
					ValuableBase _x = GetX(_dcol[lColIdx[i]]);
					if (_x != null) {
						x = _x;
						break;
					}
				}

				Vector3 initPos0 = _dcol[lColIdx[0]][0].transform.position;
				Vector3 initPos1 = _dcol[lColIdx[1]][0].transform.position;

				// A bar ends at its last entry's position plus that entry's Value along the model
				// axis. For example, a last entry at y=3 with Value 4 ends at 7, which matches an
				// X at y=0 with Value 7.
				Vector3 finalPos0 = lastVlb0.transform.position + new Vector3(0, lastVlb0.Value, 0);
				Vector3 finalPos1 = lastVlb1.transform.position + new Vector3(0, lastVlb1.Value, 0);

				if (m_VerticalModels) {
					finalPos0 = lastVlb0.transform.position + new Vector3(0, lastVlb0.Value, 0);
					finalPos1 = lastVlb1.transform.position + new Vector3(0, lastVlb1.Value, 0);
				}
				else {
					// In horizontal mode the Value is added along x instead of y.
					int idx1 = _dcol[lColIdx[0]].Count;
					finalPos0 = _dcol[lColIdx[0]][idx1 - 1].transform.position + new Vector3(_dcol[lColIdx[0]][idx1 - 1].Value, 0, 0);
					idx1 = _dcol[lColIdx[1]].Count;
					finalPos1 = _dcol[lColIdx[1]][idx1 - 1].transform.position + new Vector3(_dcol[lColIdx[1]][idx1 - 1].Value, 0, 0);
				}

				// Coordinates are rounded to ints first, so each alignment check passes only when
				// the rounded values are equal.
				answer = firstSum == secondSum;
				if (m_VerticalModels) {
					answer &= Mathf.Abs(Mathf.RoundToInt(initPos0.y) - Mathf.RoundToInt(initPos1.y)) <= Mathf.Epsilon;
					answer &= Mathf.Abs(Mathf.RoundToInt(finalPos0.y) - Mathf.RoundToInt(finalPos1.y)) <= Mathf.Epsilon;
				}
				else {
					answer &= Mathf.Abs(Mathf.RoundToInt(initPos0.x) - Mathf.RoundToInt(initPos1.x)) <= Mathf.Epsilon;
					answer &= Mathf.Abs(Mathf.RoundToInt(finalPos0.x) - Mathf.RoundToInt(finalPos1.x)) <= Mathf.Epsilon;
				}

				// The X is removed from the combined list, so the type and orientation checks
				// below apply only to the other blocks.
				List<ValuableBase> lVlb = new List<ValuableBase>();
				lVlb.AddRange(_dcol[lColIdx[0]]);
				lVlb.AddRange(_dcol[lColIdx[1]]);
				lVlb.Remove(x);

				if (answer) {
					bool allIsModelBlock = true;
					for (int i = 0; i < lVlb.Count; i++) {
						if (!(lVlb[i] is IModelBlock)) {
							allIsModelBlock = false;
							break;
						}
					}
					answer &= allIsModelBlock;
				}

				if (answer) {
					bool allSameOrientation = true;
					// This cast cannot return null, because the check just above passed for every
					// entry.
					var vrtcal = (lVlb[0] as IModelBlock).IsVertical;
					for (int i = 0; i < lVlb.Count; i++) {
						if ((lVlb[i] as IModelBlock).IsVertical != vrtcal) {
							allSameOrientation = false;
							break;
						}
					}
					answer &= allSameOrientation;
				}
			}
			return answer;
		}
        /// <summary>
        /// Counts the entries that are IModelBlock with IsX set and skips anything that is not a
        /// block.
        /// </summary>
        private int CountPointi(List<ValuableBase> _vlb) {
            int answer = 0;
            for (int i = 0; i < _vlb.Count; i++) {
                IModelBlock pnt = (_vlb[i] as IModelBlock);
                if (pnt != null && pnt.IsX) {
                    answer++;
                }
            }
            return answer;
        }
		/// <summary>
		/// Returns the first IsX block in the list, or null if there is none.
		/// </summary>
		private ValuableBase GetX(List<ValuableBase> _vlb) {
			ValuableBase answer = null;
			for (int i = 0; i < _vlb.Count; i++) {
				IModelBlock md = _vlb[i] as IModelBlock;
				
				if (md != null && md.IsX) {
					answer = _vlb[i];
					break;
				}
			}
			return answer;
		}
    }
}
