/*
 * Decides model validity for the sandbox manager. The group must hold exactly three valuables
 * split into two bars with equal sums and aligned rounded start and end coordinates, and every
 * piece must be a ModelNums. No X block is required and orientation is not compared. Vertical mode
 * groups by column and checks y, while horizontal mode groups by line and checks x.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using TalreLin.School.Core.Valuables.Scripts;
using JetBrains.Annotations;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Model {
    public class ModelMgrSbx : ModelMgrBase {
        protected override bool ModelIsRight(List<ValuableBase> _lVlb) {
            // An empty or null group is rejected before any grouping is tried.
            if (_lVlb == null || _lVlb.Count == 0) {
                return false;
            }
            if (m_VerticalModels) {
                return ModelIsRightWithVerticalNooms(_lVlb);
            }
            return ModelIsRightWithHorizontalNooms(_lVlb);
        }

        /// <summary>
        /// Handles horizontal mode: pieces are grouped into lines and positions are compared along
        /// x.
        /// </summary>
        protected bool ModelIsRightWithHorizontalNooms(List<ValuableBase> _lVlb) {
            bool answer = false;

            Dictionary<int, List<ValuableBase>> _dcol = ModelUtils.ComputeDLines(_lVlb);
            List<int> lColIdx = ModelUtils.GetLColIdx(_dcol);

            // Exactly three valuables in exactly two lines means one bar has one piece and the
            // other has two. For example, a 5 against a 2 and a 3.
            if (_lVlb.Count == 3 && lColIdx.Count == 2) {
                int firstSum = ModelUtils.SumLVlb(_dcol[lColIdx[0]]);
                int secondSum = ModelUtils.SumLVlb(_dcol[lColIdx[1]]);

                ValuableBase lastVlb1 = _dcol[lColIdx[1]][_dcol[lColIdx[1]].Count - 1];
                ValuableBase lastVlb0 = _dcol[lColIdx[0]][_dcol[lColIdx[0]].Count - 1];


                Vector3 initPos0 = _dcol[lColIdx[0]][0].transform.position;
                Vector3 initPos1 = _dcol[lColIdx[1]][0].transform.position;

                // A bar ends at its last entry's x plus that entry's Value. For example, a last
                // piece at x=2 with Value 3 ends at 5, matching a single 5 that starts at x=0.
                Vector3 finalPos0 = lastVlb0.transform.position + new Vector3(lastVlb0.Value, 0, 0);
                Vector3 finalPos1 = lastVlb1.transform.position + new Vector3(lastVlb1.Value, 0, 0);

                // Subtracting rounded ints means each alignment check passes only when the rounded
                // coordinates are equal.
                answer = firstSum == secondSum;
                answer &= Mathf.Abs(Mathf.RoundToInt(initPos0.x) - Mathf.RoundToInt(initPos1.x)) <= Mathf.Epsilon;
                answer &= Mathf.Abs(Mathf.RoundToInt(finalPos0.x) - Mathf.RoundToInt(finalPos1.x)) <= Mathf.Epsilon;

                // No X is removed here, so all pieces in both bars must be ModelNums.
                List<ValuableBase> lVlb = new List<ValuableBase>();
                lVlb.AddRange(_dcol[lColIdx[0]]);
                lVlb.AddRange(_dcol[lColIdx[1]]);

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
            }

            return answer;
        }
        /// <summary>
        /// Handles vertical mode and mirrors the horizontal check, using columns and the y axis.
        /// </summary>
        protected bool ModelIsRightWithVerticalNooms(List<ValuableBase> _lVlb) {
            bool answer = false;

            Dictionary<int, List<ValuableBase>> _dcol = ModelUtils.ComputeDCol(_lVlb);
            List<int> lColIdx = ModelUtils.GetLColIdx(_dcol);

            // Three valuables in two columns, for example 4 over 1 beside a single 5, both summing
            // to 5.
            if (_lVlb.Count == 3 && lColIdx.Count == 2) {
                int firstSum = ModelUtils.SumLVlb(_dcol[lColIdx[0]]);
                int secondSum = ModelUtils.SumLVlb(_dcol[lColIdx[1]]);

                ValuableBase lastVlb1 = _dcol[lColIdx[1]][_dcol[lColIdx[1]].Count - 1];
                ValuableBase lastVlb0 = _dcol[lColIdx[0]][_dcol[lColIdx[0]].Count - 1];


                Vector3 initPos0 = _dcol[lColIdx[0]][0].transform.position;
                Vector3 initPos1 = _dcol[lColIdx[1]][0].transform.position;

                // The end is the last entry's y plus its Value. With 4 at y=0 and 1 at y=4, the
                // bar ends at 5, the same as a 5 at y=0.
                Vector3 finalPos0 = lastVlb0.transform.position + new Vector3(0, lastVlb0.Value, 0);
                Vector3 finalPos1 = lastVlb1.transform.position + new Vector3(0, lastVlb1.Value, 0);

                // The sums and both rounded y coordinates must all match, otherwise answer stays
                // false.
                answer = firstSum == secondSum;
                answer &= Mathf.Abs(Mathf.RoundToInt(initPos0.y) - Mathf.RoundToInt(initPos1.y)) <= Mathf.Epsilon;
                answer &= Mathf.Abs(Mathf.RoundToInt(finalPos0.y) - Mathf.RoundToInt(finalPos1.y)) <= Mathf.Epsilon;

                List<ValuableBase> lVlb = new List<ValuableBase>();
                lVlb.AddRange(_dcol[lColIdx[0]]);
                lVlb.AddRange(_dcol[lColIdx[1]]);

                // The type check runs only after the sum and alignment checks pass, and it covers
                // every piece of both columns.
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
            }

            return answer;
        }
    }
}
