/*
 * Links groups of MultBoxMovement objects so that each one's own m_Brotherhood list holds
 * references to all the others, then applies moves, area changes, stack release and destruction to
 * that whole list at once. CreateBrotherhood wires one flat group both ways;
 * CreateBrotherhoodInStack repeats it for each child level of the members' stacks;
 * CreateBrotherhoodOnRight asks the machine for neighbours and links them only when their count
 * matches the multiplier. Because every member holds the others, breaking a group must touch every
 * member's list, which is what ClearBrotherhood does.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Activities.MultBox_Sandbox
{
    public class MultBoxBrotherhood
    {
        private MultBoxMachine m_Machine;

        public List<MultBoxMovement> m_LBrother = new List<MultBoxMovement>();

        public MultBoxBrotherhood(MultBoxMachine _Machine)
        {
            m_Machine = _Machine;
        }

        public void CreateBrotherhood(List<MultBoxMovement> _LBrother)
        {
            // Every member's list is emptied before any is refilled, so links from an earlier
            // group don't survive.
            for (int i = 0; i < _LBrother.Count; i++)
            {
                _LBrother[i].m_Brotherhood.m_LBrother.Clear();
            }

            for (int i = 0; i < _LBrother.Count; i++)
            {
                // Each member gets the whole group and then drops itself: for A, B, C, A ends with
                // [B, C], B with [A, C] and C with [A, B].
                _LBrother[i].m_Brotherhood.m_LBrother.AddRange(_LBrother);
                _LBrother[i].m_Brotherhood.m_LBrother.Remove(_LBrother[i]);
            }
        }

        public void CreateBrotherhoodInStack(List<MultBoxMovement> _LBrother)
        {
            if (_LBrother.Count == 0) return;

            // The first member's stack sets the number of child levels, so every other member's
            // stack needs at least that many children or the index below throws.
            MultiBoxStack _Stack = _LBrother[0].m_Stack;

            if (_Stack.m_LChild.Count == 0) return;

            for (int i = 0; i < _Stack.m_LChild.Count; i++)
            {
                // Level i collects the i-th child of every member, so children at the same depth
                // become brothers; two stacks of three children give three groups of two.
                List<MultBoxMovement> _L = new List<MultBoxMovement>(_LBrother.Count);
                for (int j = 0; j < _LBrother.Count; j++)
                {
                    _L.Add(_LBrother[j].m_Stack.m_LChild[i].m_MBMovement);
                }

                CreateBrotherhood(_L);
            }
        }

        public void CreateBrotherhoodOnRight(MultBoxMovement _MBM)
        {
            List<MultBoxMovement> _LBrotherhoodOnRight = m_Machine.FindBrotherhoodOnRight(_MBM);
            // The group is built only when it is complete: with a multiplier of 4 exactly 3
            // neighbours are needed, and with 2 found nothing changes and the old list stays.
            if (_LBrotherhoodOnRight != null && _LBrotherhoodOnRight.Count == (m_Machine.GetMultiplier() - 1))
            {
                m_LBrother.Clear();
                // This list is filled before _MBM is inserted, so it holds only the neighbours;
                // the insert then changes the list the machine returned.
                m_LBrother.AddRange(_LBrotherhoodOnRight);

                _LBrotherhoodOnRight.Insert(0, _MBM);
                CreateBrotherhood(_LBrotherhoodOnRight);
            }
        }

        public void DestroyLBrother()
        {
            if (m_LBrother.Count > 0)
            {
                for (int j = 0; j < m_LBrother.Count; j++)
                {
                    // Each brother is marked for destruction, dropped from the machine's list and
                    // its stack destroyed, and the list is emptied only after the loop.
                    m_LBrother[j].StartDestruction();
                    m_Machine.RemoveMultBoxMovement(m_LBrother[j]);
                    m_LBrother[j].m_Stack.DestroyStack();
                }
                m_LBrother.Clear();
            }
        }

        public void FreeStackLBrother(MultBoxMachine.Area _Area, bool _DoDragEnd)
        {
            if (m_LBrother.Count > 0)
            {
                for (int i = 0; i < m_LBrother.Count; i++)
                {
                    // The area is set before FreeStack so the release already sees the new area.
                    m_LBrother[i].m_Stack.SetArea(_Area);
                    m_LBrother[i].m_Stack.FreeStack(_DoDragEnd);
                }
            }
        }

        /// <summary>
        /// Only empties this list, so a brother can be cleared without reaching back into the list
        /// being looped over.
        /// </summary>
        private void ClearBrotherhood_LL()
        {
            m_LBrother.Clear();
        }

        public void ClearBrotherhood()
        {
            for (int i = 0; i < m_LBrother.Count; i++)
            {
                // The low-level clear is used so brothers don't call ClearBrotherhood on each
                // other in turn.
                m_LBrother[i].m_Brotherhood.ClearBrotherhood_LL();
            }
            m_LBrother.Clear();
        }

        public void ComputeCurrentCompartment()
        {
            for (int j = 0; j < m_LBrother.Count; j++)
            {
                m_LBrother[j].ComputeCurrentCompartment();
            }
        }

        public void SetArea(MultBoxMachine.Area _Area)
        {
            for (int i = 0; i < m_LBrother.Count; i++)
            {
                // Current and last area are set together so they agree.
                m_LBrother[i].m_CurrentArea = _Area;
                m_LBrother[i].m_LastArea = _Area;
            }
        }

        public void MovingLBrotherInCenter(Vector3 _Pos)
        {
            // The returned positions are read by the same index as m_LBrother, so there must be at
            // least one per brother.
            List<Vector3> _LPosForBrother = m_Machine.ComputeLBrotherPosition(_Pos);

            for (int i = 0; i < m_LBrother.Count; i++)
            {
                float _Dist = Vector3.Distance(m_LBrother[i].transform.position, _LPosForBrother[i]);
                // The second argument is whether the brother is already within one world unit of
                // its target.
                m_LBrother[i].SetTargetPosition(_LPosForBrother[i], _Dist < 1.0f);
            }

            SetArea(MultBoxMachine.Area.OnCenter);
        }

        public void MovingLBrotherInRight(MultBoxMovement _MBM)
        {
            for (int i = 0; i < m_LBrother.Count; i++)
            {
                if (m_LBrother[i] != _MBM)
                {
                    // Brother i takes slot i + 1 of Count beside _MBM, and _MBM itself is skipped
                    // if it is in the list.
                    Vector3 _P = m_Machine.m_MachineRight.PosOnRightSide(_MBM.transform.position,
                        i + 1, m_LBrother.Count);

                    m_LBrother[i].SetTargetPosition(_P, true);
                    m_LBrother[i].m_CurrentArea = MultBoxMachine.Area.OnRight;
                    m_LBrother[i].m_LastArea = m_LBrother[i].m_CurrentArea;
                }
            }
        }

        public void DragStartOnRight()
        {
            for (int i = 0; i < m_LBrother.Count; i++)
            {
                m_LBrother[i].ClearAvoidance();
            }
        }

        public void DragEnd(MultBoxMachine.Area _Area)
        {
            // Only a drop on the left breaks the group; drops elsewhere keep the links.
            if (_Area == MultBoxMachine.Area.OnLeft)
            {
                ClearBrotherhood();
            }
        }
    }
}
