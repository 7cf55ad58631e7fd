/*
 * Works on a number box whose boxes each have two sides, counted by a half index: two per box,
 * side 0 even, side 1 odd. Compute disables its lever and queues one series: each visible side
 * moves left into the earliest hidden side before it, empty boxes shrink away, and the box is
 * reset to the count of active slots with its buttons restored and the lever re-enabled. The
 * series runs through the action manager ticked in Update.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using VALROVIA.Core.Math;

namespace TalreLin.School.Core.Tools.NumBox
{
    public class NumBoxDlb : MonoBehaviour
    {
        [SerializeField]
        NumBox m_NBox;
        ActionMgr m_ActMgr = new ActionMgr();

        [SerializeField]
        TalreLin.School.Core.Tools.Levier.Levier m_LevierCompute;

        void Start()
        {
            m_ActMgr.Start();
        }

        void SetDblValue_LL(NumBox _box, int _value, bool _half)
        {
            if (_half)
            {
                _box.SetValue(_value * 2);
                List<Box> Bxs = _box.m_lBox;
                for (int j = 0; j < Bxs.Count; j++)
                {
                    Box Bx = Bxs[j];
                    // Half mode doubles the value and shows only even slots: 7 becomes 14, in
                    // boxes of 10 and 4, showing 5 and 2 slots.
                    int V = Mathf.FloorToInt(Bx.m_Value / 2);
                    Bx.SetDisplayValue(10);
                    for (int i = 0; i < 10; i++)
                    {
                        Bx.GetSlot(i).SetActive(false);
                    }
                    for (int i = 0; i < V; i++)
                    {
                        Bx.GetSlot(i * 2).SetActive(true);
                    }
                }
            }
            else
            {
                _box.SetValue(_value);
            }
        }

        void HideFromStart_LL(NumBox _box, int _value, int _hide)
        {
            _box.SetValue(_value);
            List<Box> Bxs = _box.m_lBox;
            int Hide = _hide;
            for (int j = 0; j < Bxs.Count; j++)
            {
                int V = Bxs[j].m_Value;
                // Hides even slots before odd ones: with 10 in a box DecalRow is 5, so i from 0 to
                // 4 hides slots 0, 2, 4, 6, 8 and i from 5 to 9 hides 1, 3, 5, 7, 9.
                int DecalRow = Mathf.CeilToInt((float)V / 2);
                for (int i = 0; i < Hide; i++)
                {
                    int Idx = (i % DecalRow) * 2 + Mathf.FloorToInt(i / DecalRow);
                    Bxs[j].GetSlot(Idx).SetActive(false);
                }
                // What is still to hide carries into the next box; the loop stops once nothing is
                // left.
                Hide -= V;
                if (Hide <= 0)
                {
                    break;
                }
            }
        }

        void Update()
        {
            m_ActMgr.Update();
        }

        private int GetDisplayedValue()
        {
            // Counts the active slots among the first ten of every box, i.e. what is actually
            // shown.
            int Value = 0;
            for (int j = 0; j < m_NBox.m_lBox.Count; j++)
            {
                Box Bx = m_NBox.m_lBox[j];
                for (int i = 0; i < 10; i++)
                {
                    if (Bx.GetSlot(i).activeSelf == true)
                    {
                        Value++;
                    }
                }
            }
            return Value;
        }

        private bool IsIdxVisble_LL(NumBox _n, int _idx)
        {
            // Half index idx lies in the box holding unit idx*5+1, e.g. idx 3 gives 16, box 1,
            // side 1.
            BoxDbl Bx = m_NBox.GetBxFromValue(_idx * 5 + 1) as BoxDbl;
            return Bx.IsVisibleBox_LL(_idx % 2 == 0 ? 0 : 1);
        }

        private List<Box> GetEmptyBoxes(NumBox _n)
        {
            List<Box> L = new List<Box>();
            // Only boxes after the first are checked, and a box is empty when both sides display
            // 0.
            if (_n.m_lBox.Count > 1)
            {
                List<BoxDbl> BLs = _n.GetLBox<BoxDbl>();
                for (int i = 1; i < BLs.Count; i++)
                {
                    if (BLs[i].GetBoxSideDisplayValue(0) == 0
                        && BLs[i].GetBoxSideDisplayValue(1) == 0)
                    {
                        L.Add(_n.m_lBox[i]);
                    }
                }
            }
            return L;
        }

        private Vector3 GetNumBoxIdxLocalPos(int _idx)
        {
            Vector3 V = Vector3.zero;
            Box Bx = m_NBox.GetBxFromValue(_idx * 5 + 1);
            // Side 0 targets slot 0's position and side 1 targets slot 1's, converted to the
            // number box's local space, where the moving clones are parented.
            V = Bx.GetSlot(0).transform.position;
            if (_idx % 2 != 0)
            {
                V = Bx.GetSlot(1).transform.position;
            }
            V = m_NBox.transform.InverseTransformPoint(V);
            return V;
        }

        public void Compute()
        {
            m_LevierCompute.SetIsActivated(false);
            // Visibility per half index, two entries per box, updated as moves are planned so
            // later sides see the places freed and taken.
            List<bool> LV = new List<bool>();
            List<BoxDbl> NmBxs = m_NBox.GetLBox<BoxDbl>();
            for (int i = 0; i < NmBxs.Count; i++)
            {
                LV.Add(NmBxs[i].IsVisibleBox_LL(0));
                LV.Add(NmBxs[i].IsVisibleBox_LL(1));
                NmBxs[i].RootBT.SetActive(false);
            }
            // Counted before any move; moves only shift sides, and the final SetValue uses this
            // total.
            int Value = GetDisplayedValue();
            ActionSerie Act = new ActionSerie();
            for (int j = 0; j < NmBxs.Count; j++)
            {
                int i = j * 2;
                for (int l = 0; l < 2; l++)
                {
                    if (LV[i])
                    {
                        int FreeIdx = i;
                        // Scanning back stops at the first visible half, so FreeIdx is the
                        // earliest hidden half of the gap just before i. Example: T, F, F, T moves
                        // half 3 to half 1, box 0 side 1.
                        for (int fi = i - 1; fi >= 0; fi--)
                        {
                            if (LV[fi])
                            {
                                break;
                            }
                            else
                            {
                                FreeIdx = fi;
                            }
                        }
                        if (FreeIdx != i)
                        {
                            // The side's value is read now and written to its target box by the
                            // step queued after its move animation.
                            int Val = NmBxs[j].GetBoxSideDisplayValue(l);
                            LV[i] = false;
                            LV[FreeIdx] = true;
                            Vector3 NewPos = GetNumBoxIdxLocalPos(FreeIdx);
                            Act.AddAction(ActBoxMove(NmBxs[j], l, NewPos));
                            BoxDbl Bx = NmBxs[Mathf.FloorToInt(FreeIdx / 2)];
                            int Idx = FreeIdx % 2 == 0 ? 0 : 1;
                            Act.AddAction(delegate ()
                            {
                                Bx.ForceBoxSideValue(Idx, Val);
                            });
                        }
                    }
                    i++;
                }
            }
            Act.AddAction(new ActionWait(0.25f));
            // ActRemoveEmpty is passed with its argument instead of being called here, because the
            // target sides' values are not forced yet at this point and GetEmptyBoxes reads them.
            Act.AddAction(new ActionInsertActionArg<NumBox>(ActRemoveEmpty, m_NBox));
            Act.AddAction(new ActionWait(0.25f));
            Act.AddAction(delegate ()
            {
                // Rebuilds the boxes from the counted total, then restores every box's buttons and
                // resets the lever to off.
                m_NBox.SetValue(Value);
                m_LevierCompute.SetIsActivated(true);
                m_LevierCompute.SetIsOn(false);
                List<BoxDbl> NmBxs2 = m_NBox.GetLBox<BoxDbl>();
                for (int i = 0; i < NmBxs2.Count; i++)
                {
                    NmBxs2[i].RootBT.SetActive(true);
                    NmBxs2[i].BTLeft.SetState(true);
                    NmBxs2[i].BTRight.SetState(true);
                }
            });
            m_ActMgr.Add(Act);
        }

        private ActionBase ActBoxMove(BoxDbl _bx, int _side, Vector3 _pos)
        {
            ActionSerie Act = new ActionSerie();
            // A clone of the side travels while the original side is hidden from the start; the
            // clone is destroyed 0.1 seconds after it arrives.
            GameObject GO = _bx.CloneBoxSide(_side);
            GO.transform.SetParent(m_NBox.transform);
            for (int i = 0; i < GO.transform.childCount; i++)
            {
                Vector3 V = GO.transform.GetChild(i).localPosition;
                GO.transform.GetChild(i).localPosition = V;
            }
            ActionDelegate ActDel = new ActionDelegate();
            ActDel.StartActionEvent += delegate ()
            {
                _bx.ShowBox_LL(false, _side);
            };
            ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(Ease.QuadOut, GO.transform.localPosition, _pos, 0.5f, null);
            ActInt.m_UpdateValue += delegate ()
            {
                GO.transform.localPosition = ActInt.GetValue();
            };
            Act.AddAction(ActDel);
            Act.AddAction(ActInt);
            Act.AddAction(delegate ()
            {
                Destroy(GO, 0.1f);
            });
            return Act;
        }

        private ActionBase ActRemoveEmpty(NumBox _n)
        {
            ActionSerie Act = new ActionSerie();
            List<Box> L = GetEmptyBoxes(_n);

            // Boxes shrink one after another, the last first, each over 0.5 seconds; they are only
            // scaled here, and the SetValue at the end of Compute sets the box count.
            L.Reverse();
            for (int i = 0; i < L.Count; i++)
            {
                Box Bx = L[i];
                ActionInterpolateVec3 ActInt = new ActionInterpolateVec3(Ease.BackIn, Bx.transform.localScale, Vector3.zero, 0.5f, null);
                ActInt.m_UpdateValue += delegate ()
                {
                    Bx.transform.localScale = ActInt.GetValue();
                };
                Act.AddAction(ActInt);
            }
            return Act;
        }
    }
}
