/*
 * Decides whether a group of adjacent valuables forms a valid two-bar model. The checks are the
 * same as in the IModelBlock-based manager, but here the X is any ModelPointi and the other pieces
 * must be ModelNums. The group is split into columns or lines by m_VerticalModels. It passes only
 * when the bars have equal sums, aligned rounded start and end coordinates, and matching
 * IsVertical values.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using JetBrains.Annotations;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Model {
    public class ModelMgr : ModelMgrBase {
		protected override bool ModelIsRight(List<ValuableBase> _lVlb) {
			bool answer = false;

			// Vertical models are grouped by column and horizontal ones by line, and the later
			// checks compare y or x accordingly.
			Dictionary<int, List<ValuableBase>> _dcol = null;
			if (m_VerticalModels) {
				_dcol = ModelUtils.ComputeDCol(_lVlb);
			}
			else {
				_dcol = ModelUtils.ComputeDLines(_lVlb);
			}
			
			List<int> lColIdx = ModelUtils.GetLColIdx(_dcol);

			// The group needs more than two valuables, exactly two groups and exactly one
			// ModelPointi across both groups.
			if (_lVlb.Count > 2 && lColIdx.Count == 2
				&& CountPointi(_dcol[lColIdx[0]]) + CountPointi(_dcol[lColIdx[1]]) == 1) {

				int firstSum = ModelUtils.SumLVlb(_dcol[lColIdx[0]]);
				int secondSum = ModelUtils.SumLVlb(_dcol[lColIdx[1]]);

				ValuableBase lastVlb1 = _dcol[lColIdx[1]][_dcol[lColIdx[1]].Count - 1];
				ValuableBase lastVlb0 = _dcol[lColIdx[0]][_dcol[lColIdx[0]].Count - 1];
				
				// Because exactly one ModelPointi exists here, this search always sets x.
				ModelPointi x = null;
				for (int i = 0; i < lColIdx.Count; i++) {
					ModelPointi _x = GetX(_dcol[lColIdx[i]]);
					if (_x != null) {
						x = _x;
						break;
					}
				}

				Vector3 initPos0 = _dcol[lColIdx[0]][0].transform.position;
				Vector3 initPos1 = _dcol[lColIdx[1]][0].transform.position;

				// A bar ends at its last entry's position plus that entry's Value. For example,
				// entries at y=0 with Value 2 and at y=2 with Value 3 end at 5, so the other bar
				// must also end at a rounded 5.
				Vector3 finalPos0 = lastVlb0.transform.position + new Vector3(0, lastVlb0.Value, 0);
				Vector3 finalPos1 = lastVlb1.transform.position + new Vector3(0, lastVlb1.Value, 0);
				
				if (m_VerticalModels) {
					finalPos0 = lastVlb0.transform.position + new Vector3(0, lastVlb0.Value, 0);
					finalPos1 = lastVlb1.transform.position + new Vector3(0, lastVlb1.Value, 0);
				}
				else {
					int idx1 = _dcol[lColIdx[0]].Count;
					finalPos0 = _dcol[lColIdx[0]][idx1 - 1].transform.position + new Vector3(_dcol[lColIdx[0]][idx1 - 1].Value, 0, 0);
					idx1 = _dcol[lColIdx[1]].Count;
					finalPos1 = _dcol[lColIdx[1]][idx1 - 1].transform.position + new Vector3(_dcol[lColIdx[1]][idx1 - 1].Value, 0, 0);
				}

				// Both coordinates are rounded before they are subtracted, so each alignment check
				// needs the rounded values to be exactly equal.
				answer = firstSum == secondSum;
				if (m_VerticalModels) {
					answer &= Mathf.Abs(Mathf.RoundToInt(initPos0.y) - Mathf.RoundToInt(initPos1.y)) <= Mathf.Epsilon;
					answer &= Mathf.Abs(Mathf.RoundToInt(finalPos0.y) - Mathf.RoundToInt(finalPos1.y)) <= Mathf.Epsilon;
				}
				else {
					answer &= Mathf.Abs(Mathf.RoundToInt(initPos0.x) - Mathf.RoundToInt(initPos1.x)) <= Mathf.Epsilon;
					answer &= Mathf.Abs(Mathf.RoundToInt(finalPos0.x) - Mathf.RoundToInt(finalPos1.x)) <= Mathf.Epsilon;
				}

				List<ValuableBase> lVlb = new List<ValuableBase>();
				lVlb.AddRange(_dcol[lColIdx[0]]);
				lVlb.AddRange(_dcol[lColIdx[1]]);
				// The ModelPointi is removed here, so only the remaining pieces must be ModelNums.
				lVlb.Remove(x);

				if (answer) {
					bool allNumsAreModelNums = true;
					for (int i = 0; i < lVlb.Count; i++) {
						if (!(lVlb[i] is ModelNums)) {
							allNumsAreModelNums = false;
							break;
						}
					}
					answer &= allNumsAreModelNums;
				}

				if (answer) {
					bool allSameOrientation = true;
					// This cast is valid because the earlier check confirmed that every entry is a
					// ModelNums.
					var vrtcal = (lVlb[0] as ModelNums).IsVertical;
					for (int i = 0; i < lVlb.Count; i++) {
						if ((lVlb[i] as ModelNums).IsVertical != vrtcal) {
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
        /// Counts the entries whose runtime type is ModelPointi.
        /// </summary>
        private int CountPointi(List<ValuableBase> _vlb) {
            int answer = 0;
            for (int i = 0; i < _vlb.Count; i++) {
                ModelPointi pnt = _vlb[i] as ModelPointi;
                if (pnt != null) {
                    answer++;
                }
            }
            return answer;
        }
		/// <summary>
		/// Returns the first ModelPointi in the list, or null if the list has none.
		/// </summary>
		private ModelPointi GetX(List<ValuableBase> _vlb) {
			ModelPointi answer = null;
			for (int i = 0; i < _vlb.Count; i++) {
				ModelPointi pnt = _vlb[i] as ModelPointi;

				if (pnt != null) {
					answer = _vlb[i] as ModelPointi;
					break;
				}
			}
			return answer;
		}
    }
}
