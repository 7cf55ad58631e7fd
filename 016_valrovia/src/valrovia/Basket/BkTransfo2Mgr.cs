/*
 * Owns the row of transformers, one per column boundary, and drives their open state and the
 * hand's interaction with them. CreateTransfo places transformer i at tray i's transfo position,
 * linking columns i and i+1. Update advances their animations every frame and, after a short
 * delay, opens or closes them from tray counts, guide mode and operation type. PrepareTransfoFx
 * picks the two transformers touching the hand's column, and DoTransfoFx tracks the hand
 * approaching them in a small state machine. ReleaseHand then performs the exchange: ten items
 * into a pack going up, or one item broken into ten going down.
 */
using UnityEngine;
using System.Collections.Generic;
using VALROVIA.Core.Math;

namespace VALROVIA.Basket
{
    public class BkTransfo2Mgr
    {
        public enum State
        {
            FarFromTransfo,
            EnteredTransfoSup,
            EnteredTransfoInf,
        }
        BkTrayMgr m_TsTrayMgr;
        GameObject m_TransfoModel;
        List<BkTransfo2> m_LTransformer;
        BkTransfo2 m_TransfoSup;
        BkTransfo2 m_TransfoInf;
        State m_State;
        State m_PreviousState;
        ActionMgr m_ActionMgr;
        /// <summary>
        /// Calls to Update to skip before open states are driven; CreateTransfo resets it to 2.
        /// </summary>
        int m_WaitTrame = 2;
        /// <summary>
        /// Fixed hand-distance thresholds, independent of each transformer's own m_RadiusInt and
        /// m_RadiusExt: the outer one for entering and leaving, the inner one for
        /// FindTransfoInternal.
        /// </summary>
        float m_TransfoRadiusExt = 1.5f;
        float m_TransfoRadiusInt = 1f;
        public BkTransfo2Mgr(BkTrayMgr _TM)
        {
            m_TsTrayMgr = _TM;
            m_LTransformer = new List<BkTransfo2>();
            // Looked up by scene path, so that object must exist when the manager is built.
            m_TransfoModel = GameObject.Find("BasketTool/Basket/Transfo2");
            m_PreviousState = m_State = State.FarFromTransfo;
            m_ActionMgr = new ActionMgr();
        }

        public void CreateTransfo(int _Nb, Vector3 _PMin, Vector3 _PMax, bool _FreePosition)
        {
            m_WaitTrame = 2;
            for (int i = 0; i < _Nb; i++)
            {
                Vector3 Pos = m_TsTrayMgr.GetTray(i, 0).GetTransfoPosition();
                BkTrayChest BkTC = m_TsTrayMgr.GetChest(i);
                BkTransfo2 Transfo = new BkTransfo2();
                // Scaled to half of chest i's scale, with column power i so it converts between
                // columns i and i+1.
                Transfo.Create(m_TransfoModel, Pos, 0.5f * BkTC.m_ScaleChest, i);
                m_LTransformer.Add(Transfo);
            }
        }

        public void PrepareTransfoFx(int _Column)
        {
            // Sup converts the hand's column up (its low column matches), Inf converts it down
            // (its high column matches); at column 0 Inf stays null, and past the last transformer
            // Sup does too.
            m_TransfoSup = m_TransfoInf = null;
            for (int i = 0; i < m_LTransformer.Count; i++)
            {
                if (m_LTransformer[i].m_ColumnPowerLow == _Column)
                {
                    m_TransfoSup = m_LTransformer[i];
                }
                if (m_LTransformer[i].m_ColumnPowerHigh == _Column)
                {
                    m_TransfoInf = m_LTransformer[i];
                }
            }
        }

        public void HideSlotBoxes()
        {
            for (int i = 0; i < m_LTransformer.Count; i++)
            {
                m_LTransformer[i].HideChest();
            }
        }

        /// <summary>
        /// Sums tray counts for columns 0..ColNum, plus the hand's items in its current column,
        /// each weighted by its power of ten: with 3 in column 0 and -1 in column 1, ColNum 1 gives
        /// 3 - 10 = -7 and opens. Hand counts are never negative, so the total can only go below
        /// zero if CountNbInColumn reports negative values.
        /// </summary>
        public bool MustOpenTransfoInSubstraction(BkHand _Hand, int ColNum)
        {
            int ConvFactor = 1;
            int Count = 0;
            for (int i = 0; i <= ColNum; i++)
            {
                Count += m_TsTrayMgr.CountNbInColumn(i) * ConvFactor;
                if (_Hand.m_CurrentColumn == i)
                {
                    Count += _Hand.m_LItem.Count * ConvFactor;
                }
                ConvFactor *= 10;
            }

            return Count < 0;
        }

        public void Update(BkHand _Hand)
        {
            // Animations advance every call, even during the initial wait.
            m_ActionMgr.Update();
            for (int i = 0; i < m_LTransformer.Count; i++)
            {
                m_LTransformer[i].Update();
            }
            // Starting from 2, the first call leaves 1 and the second 0, both returning early;
            // open-state logic first runs on the third call.
            m_WaitTrame--;
            if (m_WaitTrame >= 0)
            {
                return;
            }
            for (int i = 0; i < m_LTransformer.Count; i++)
            {
                int ColPow = m_LTransformer[i].m_ColumnPowerLow;
                // A closed, idle and empty transformer opens when its lower column holds ten or
                // more, or in any guided mode regardless of count; this loop never closes one.
                if (m_TsTrayMgr.CountNbInColumn(ColPow) >= 10 && !m_LTransformer[i].ContainsSomething() && m_LTransformer[i].IsClosedAndNotMoving())
                {
                    m_LTransformer[i].SetOnOff(true);
                }
                else if (BkBasket2.Inst.GetGuideMode() != BkOption.GuideMode.NotGuided && !m_LTransformer[i].ContainsSomething() && m_LTransformer[i].IsClosedAndNotMoving())
                {
                    m_LTransformer[i].SetOnOff(true);
                }
            }
            // Unguided subtraction overrides that: each transformer is forced open or shut by
            // MustOpenTransfoInSubstraction for its index, which equals its low column.
            if (!BkBasket2.Inst.CurrentIsAddition() && BkBasket2.Inst.GetGuideMode() == BkOption.GuideMode.NotGuided)
            {
                for (int i = 0; i < m_LTransformer.Count; i++)
                {
                    m_LTransformer[i].SetOnOff(MustOpenTransfoInSubstraction(_Hand, i));
                }
            }
            // Unguided addition only closes: an empty transformer whose lower column, counting the
            // hand's items there, holds fewer than ten gets shut.
            if (BkBasket2.Inst.CurrentIsAddition() && BkBasket2.Inst.GetGuideMode() == BkOption.GuideMode.NotGuided)
            {
                for (int i = 0; i < m_LTransformer.Count; i++)
                {
                    if (m_LTransformer[i].m_LItem.Count == 0)
                    {
                        int ColPow = m_LTransformer[i].m_ColumnPowerLow;
                        int Count = m_TsTrayMgr.CountNbInColumn(ColPow);
                        if (_Hand.m_CurrentColumn == ColPow)
                        {
                            Count += _Hand.m_LItem.Count;
                        }
                        if (Count < 10)
                        {
                            m_LTransformer[i].SetOnOff(false);
                        }
                    }
                }
            }
        }

        public void DoTransfoFx(BkHand _Hand)
        {
            // Keeping the state from before this call lets IsInTransfo still report true on the
            // call where the hand leaves.
            m_PreviousState = m_State;
            Vector2 HandPos = _Hand.m_HandPos;
            // A missing transformer is treated as a distant point at (1000, 1000).
            Vector2 TransfoSupPos = new Vector2(1000f, 1000f);
            if (m_TransfoSup != null)
            {
                TransfoSupPos = m_TransfoSup.GetPos();
            }
            Vector2 TransfoInfPos = new Vector2(1000f, 1000f);
            if (m_TransfoInf != null)
            {
                TransfoInfPos = m_TransfoInf.GetPos();
            }
            float DistSup = Vector2.Distance(HandPos, TransfoSupPos);
            float DistInf = Vector2.Distance(HandPos, TransfoInfPos);
            // Entering Sup needs it open, a non-empty hand inside the outer radius, and either
            // addition or a guided mode; Inf only needs it open and a non-empty hand. When both
            // qualify Inf wins, because it is tested last.
            if (m_State == State.FarFromTransfo)
            {
                if (m_TransfoSup != null)
                {
                    if (m_TransfoSup.m_IsOn)
                    {
                        if (BkBasket2.Inst.CurrentIsAddition() || BkBasket2.Inst.GetGuideMode() != BkOption.GuideMode.NotGuided)
                        {
                            if (_Hand.m_LItem.Count > 0)
                            {
                                if (DistSup < m_TransfoRadiusExt)
                                {
                                    m_State = State.EnteredTransfoSup;
                                }
                            }
                        }
                    }
                }
                if (m_TransfoInf != null)
                {
                    if (m_TransfoInf.m_IsOn)
                    {
                        if (_Hand.m_LItem.Count > 0)
                        {
                            if (DistInf < m_TransfoRadiusExt)
                            {
                                m_State = State.EnteredTransfoInf;
                            }
                        }
                    }
                }
            }
            // A state entered above is handled in the same call: the hand's items shrink to half
            // size inside the outer radius and return to full size on leaving.
            if (m_State == State.EnteredTransfoSup)
            {
                if (DistSup > m_TransfoRadiusExt)
                {
                    m_State = State.FarFromTransfo;
                    _Hand.SetLItemScale(1f);
                }
                else
                {
                    float Factor = 0.5f;
                    _Hand.SetLItemScale(Factor);
                }
            }
            if (m_State == State.EnteredTransfoInf)
            {
                if (DistInf > m_TransfoRadiusExt)
                {
                    m_State = State.FarFromTransfo;
                    _Hand.SetLItemScale(1f);
                }
                else if (_Hand.m_LItem.Count > 0)
                {
                    float Factor = 0.5f;
                    _Hand.SetLItemScale(Factor);
                }
            }
        }

        /// <summary>
        /// Returns false when the hand is not at a transformer, leaving the drop to the caller;
        /// otherwise it performs the exchange, resets both states and returns true, even if nothing
        /// was exchanged.
        /// </summary>
        public bool ReleaseHand(BkHand _Hand)
        {
            if (m_State == State.FarFromTransfo)
            {
                return false;
            }
            if (m_State == State.EnteredTransfoSup)
            {
                m_TransfoSup.m_LItem.AddRange(_Hand.m_LItem);
                _Hand.m_LItem.Clear();
                // Announces at most ten units of the lower column: 13 items at column 1 speaks 10
                // × 10 = 100.
                NbrSoundMgr.PlayNumber(Mathf.Min(10, m_TransfoSup.m_LItem.Count) * BkMathFunc.GetValueOfColumn(m_TransfoSup.m_ColumnPowerLow), NbrSoundMgr.Option.BASE);
                // Under ten, the transformer only reorders its content and stays open.
                if (m_TransfoSup.m_LItem.Count < 10)
                {
                    ActionReorderTransfo ART = new ActionReorderTransfo(m_TransfoSup);
                    m_TransfoSup.m_ActionMgr.Add(ART);
                }
                if (m_TransfoSup.m_LItem.Count >= 10)
                {
                    // At ten or more, ten items become a pack; any leftovers are placed back in
                    // the lower tray at full size, laid out by PosInDice around its center, and
                    // the transformer closes.
                    m_TransfoSup.AddTenItems();
                    for (int i = 0; i < m_TransfoSup.m_LItem.Count; i++)
                    {
                        BkTray Tray = BkLevel.Inst.m_TrayMgr.GetTray(m_TransfoSup.m_ColumnPowerLow, 0);
                        Vector3 TrayCenter = (Tray.GetGlobalInternMax() + Tray.GetGlobalInternMin()) * 0.5f;
                        Vector3 ItemPos = BkHandFunc.PosInDice(i, 10, Tray.GetInternWidth() / 3f);
                        TrayCenter += ItemPos;
                        m_TransfoSup.m_LItem[i].m_GO.transform.localScale = Vector3.one;
                        _Hand.PlaceItemInTray(m_TransfoSup.m_LItem[i], Tray);
                        ActionMoveGameObject AMGO = new ActionMoveGameObject(m_TransfoSup.m_LItem[i].gameObject, Ease.QuartInOut, TrayCenter, 0.25f);
                        m_TransfoSup.m_ActionMgr.Add(AMGO);
                    }
                    m_TransfoSup.SetOnOff(false);
                    _Hand.m_LItem.Clear();
                }
            }
            if (m_State == State.EnteredTransfoInf)
            {
                // Going down: one hand item is destroyed and AddPack queues ten hidden
                // lower-column items, while the rest of the hand goes back into the higher
                // column's tray around its center.
                if (_Hand.m_LItem.Count > 0)
                {
                    BkBasketFunc.DestroyGameObject(_Hand.m_LItem[0].m_GO);
                    _Hand.m_LItem.RemoveAt(0);
                    m_TransfoInf.AddPack();
                    for (int i = 0; i < _Hand.m_LItem.Count; i++)
                    {
                        BkTray Tray = BkLevel.Inst.m_TrayMgr.GetTray(m_TransfoInf.m_ColumnPowerHigh, 0);
                        Vector3 TrayCenter = (Tray.GetGlobalInternMax() + Tray.GetGlobalInternMin()) * 0.5f;
                        Vector3 ItemPos = BkHandFunc.PosInDice(i, 10, Tray.GetInternWidth() / 3f);
                        TrayCenter += ItemPos;
                        _Hand.PlaceItemInTray(_Hand.m_LItem[i], Tray);
                        _Hand.SetLItemScale(1f);
                        ActionMoveGameObject AMGO = new ActionMoveGameObject(_Hand.m_LItem[i].gameObject, Ease.QuartInOut, TrayCenter, 0.25f);
                        m_TransfoInf.m_ActionMgr.Add(AMGO);
                    }
                    _Hand.m_LItem.Clear();
                }
            }
            // Both states reset so the next drag starts away from any transformer.
            m_State = m_PreviousState = State.FarFromTransfo;
            return true;
        }

        public void SetVisuMode(BkOption.VisuMode _Mode)
        {
            // Card mode closes every transformer before blocking it, since SetOnOff ignores calls
            // once the flag is set; leaving card mode only unblocks them and leaves reopening to
            // Update.
            if (_Mode == BkOption.VisuMode.ShowCard)
            {
                BkSoundMgr.Inst.PlaySound("TransfoClose", 0.1f);
                for (int i = 0; i < m_LTransformer.Count; i++)
                {
                    m_LTransformer[i].SetOnOff(false);
                    m_LTransformer[i].m_IsBlockedInModeCard = true;
                }
            }
            else
            {
                BkSoundMgr.Inst.PlaySound("TransfoOpen", 0.1f);
                for (int i = 0; i < m_LTransformer.Count; i++)
                {
                    m_LTransformer[i].m_IsBlockedInModeCard = false;
                }
            }
        }

        /// <summary>
        /// Tests every transformer against the fixed outer radius; FindTransfo returns the first
        /// hit in list order, and FindTransfoInternal does the same with the inner radius.
        /// </summary>
        public bool IsInOneTransfo(Vector2 Pos)
        {
            for (int i = 0; i < m_LTransformer.Count; i++)
            {
                if (Vector2.Distance((Vector2)m_LTransformer[i].GetPos(), Pos) < m_TransfoRadiusExt)
                {
                    return true;
                }
            }
            return false;
        }

        public BkTransfo2 FindTransfo(Vector2 Pos)
        {
            for (int i = 0; i < m_LTransformer.Count; i++)
            {
                if (Vector2.Distance((Vector2)m_LTransformer[i].GetPos(), Pos) < m_TransfoRadiusExt)
                {
                    return m_LTransformer[i];
                }
            }
            return null;
        }

        public BkTransfo2 FindTransfoInternal(Vector2 Pos)
        {
            for (int i = 0; i < m_LTransformer.Count; i++)
            {
                if (Vector2.Distance((Vector2)m_LTransformer[i].GetPos(), Pos) < m_TransfoRadiusInt)
                {
                    return m_LTransformer[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True while near a transformer and also on the call where the hand leaves, through
        /// m_PreviousState.
        /// </summary>
        public bool IsInTransfo()
        {
            return m_State != State.FarFromTransfo || m_PreviousState != State.FarFromTransfo;
        }

        /// <summary>
        /// Sup for column c is transformer c, valid for 0..Count-1; Inf is transformer c-1, valid
        /// for 1..Count. With 3 transformers, column 3 has only an Inf and column 0 only a Sup.
        /// </summary>
        public BkTransfo2 GetTransfoSup(int Collumn)
        {
            if (Collumn < 0 || Collumn >= m_LTransformer.Count)
            {
                return null;
            }
            return m_LTransformer[Collumn];
        }

        public BkTransfo2 GetTransfoInf(int Collumn)
        {
            if (Collumn <= 0 || Collumn > m_LTransformer.Count)
            {
                return null;
            }
            return m_LTransformer[Collumn - 1];
        }

        /// <summary>
        /// Edge points at the fixed outer radius left and right of the prepared transformer;
        /// PrepareTransfoFx must have set it first, or GetPos is called on null.
        /// </summary>
        public Vector3 GetLeftTransfoSup()
        {
            Vector3 Pos = m_TransfoSup.GetPos();
            Pos.x -= m_TransfoRadiusExt;
            return Pos;
        }

        public Vector3 GetRightTransfoSup()
        {
            Vector3 Pos = m_TransfoSup.GetPos();
            Pos.x += m_TransfoRadiusExt;
            return Pos;
        }

        public Vector3 GetLeftTransfoInf()
        {
            Vector3 Pos = m_TransfoInf.GetPos();
            Pos.x -= m_TransfoRadiusExt;
            return Pos;
        }

        public Vector3 GetRightTransfoInf()
        {
            Vector3 Pos = m_TransfoInf.GetPos();
            Pos.x += m_TransfoRadiusExt;
            return Pos;
        }
    }
}
