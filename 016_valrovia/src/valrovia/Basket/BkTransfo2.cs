/*
 * Models one transformer between two adjacent place-value columns and animates the objects it
 * emits. BkTransfo2 collects dropped items in m_LItem. AddTenItems trades ten of them for one pack
 * of the higher column, and AddPack breaks a pack into ten lower-column items; each new object is
 * registered with its destination tray right away but kept hidden in an eject queue. EjectPack and
 * Eject10Item later reveal the queued objects and hand them to m_ActionMgr as ActionEjectOnePack
 * or ActionEjectOneItem sequences, which fly each one from the transformer to a spread-out spot in
 * its tray. Update must run every frame to advance them.
 */
using System.Collections.Generic;
using UnityEngine;
using VALROVIA.Core.Math;

namespace VALROVIA.Basket
{
    public class BkTransfo2 : BkTrayBase
    {
        private GameObject m_GO;
        private BkSlotBox m_SlotBox;
        public bool m_IsOn;
        public float m_ValueLow;
        public float m_ValueHigh;
        public int m_ColumnPowerLow;
        public int m_ColumnPowerHigh;
        public float m_RadiusInt;
        public float m_RadiusExt;
        public bool m_IsBlockedInModeCard;
        /// <summary>
        /// Shared by every transformer and never reset here, so successive packs keep cycling
        /// through the wheel slots in ActionEjectOnePack.
        /// </summary>
        private static int m_Visual_CountPackForEjection;

        /// <summary>
        /// Items dropped into this transformer and not yet converted; BkTransfo2Mgr.ReleaseHand
        /// appends the hand's items here.
        /// </summary>
        public List<BkItemBase> m_LItem = new List<BkItemBase>();
        /// <summary>
        /// Packs created by AddTenItems, kept hidden until EjectPack runs.
        /// </summary>
        public List<BkItemBase> m_LPackToEject = new List<BkItemBase>();
        /// <summary>
        /// Lower-column items queued by AddPack, kept hidden until Eject10Item runs.
        /// </summary>
        public List<BkItemBase> m_LItemToEject = new List<BkItemBase>();
        public ActionMgr m_ActionMgr = new ActionMgr();

        public void Create(GameObject _TransfoModel, Vector3 _Pos, float _Scale, int Column)
        {
            m_GO = CreateGameObjectTransfo(_TransfoModel, _Pos, _Scale);
            m_SlotBox = m_GO.GetComponentInChildren<BkSlotBox>();
            SetColumnPower(Column);
            SetOnOff(false);

            // Inner radius sizes the card shown on the transformer; with _Scale 0.5 the radii are
            // 0.4 and 0.75.
            m_RadiusInt = _Scale * 0.8f;
            m_RadiusExt = _Scale * 1.5f;
        }

        private GameObject CreateGameObjectTransfo(GameObject _TransfoModel, Vector3 _Pos, float _Scale)
        {
            GameObject pGO = BkBasket2.Inst.instantiator.InstantiatePrefab(_TransfoModel);
            pGO.transform.parent = BkModelBk.m_CreatedLevelDir.transform;
            pGO.transform.localPosition = _Pos;
            pGO.transform.localScale = new Vector3(_Scale, _Scale, _Scale);
            return pGO;
        }

        public GameObject CreateCardOnTransfo(Color col, Vector3 Pos, int Value)
        {
            GameObject pGO = BkCardMgr.Inst.CreateWhiteCard(Value, col, true);
            // The card covers a square of side 2·m_RadiusInt enlarged 1.5 times, so m_RadiusInt
            // 0.4 gives a 1.2 by 1.2 card.
            float Factor = m_RadiusInt;
            Vector3 PMin = Pos - new Vector3(Factor, Factor, 0f);
            Vector3 PMax = Pos + new Vector3(Factor, Factor, 0f);
            pGO.transform.position = Pos;
            float FactorElargeCard = 1.5f;
            pGO.transform.localScale = new Vector3((PMax.x - PMin.x) * FactorElargeCard, (PMax.y - PMin.y) * FactorElargeCard, 1f);
            // Stored so the bounce and no-no effects target the card instead of the chest model.
            m_CreatedGOCard = pGO;
            return pGO;
        }

        public void HideChest()
        {
            if (m_GO)
            {
                m_GO.SetActive(false);
            }
        }

        public void Update()
        {
            m_ActionMgr.Update();
        }

        /// <summary>
        /// This column is the low one and the next is the high one: column 1 links columns 1 and 2,
        /// with their values taken from ColumnBase10.
        /// </summary>
        public void SetColumnPower(int i)
        {
            m_ColumnPowerLow = i;
            m_ColumnPowerHigh = i + 1;
            m_ValueLow = BkTrayMgr.ColumnBase10(i);
            m_ValueHigh = BkTrayMgr.ColumnBase10(i + 1);
        }

        public Vector3 GetPos()
        {
            return m_GO.transform.position;
        }

        public Vector3 GetGlobalInternMin()
        {
            Vector3 res = GetPos();
            res.x -= m_RadiusInt;
            res.y -= m_RadiusInt;
            return res;
        }

        public Vector3 GetGlobalInternMax()
        {
            Vector3 res = GetPos();
            res.x += m_RadiusInt;
            res.y += m_RadiusInt;
            return res;
        }

        public Vector3 GetLocalPos()
        {
            return m_GO.transform.localPosition;
        }

        public void DoShine(bool _b)
        {
            m_SlotBox.DoShine(_b);
        }

        public void SetOnOff(bool _On)
        {
            // While blocked in card mode every call is ignored, closing included, which is why
            // SetVisuMode closes the transformers before setting the flag.
            if (m_IsBlockedInModeCard)
            {
                return ;
            }
            m_SlotBox.Open(_On);
            m_IsOn = _On;
        }

        public bool IsClosedAndNotMoving()
        {
            return m_SlotBox.IsClosedAndNotMoving();
        }

        public bool ContainsSomething()
        {
            // Counts only objects waiting to be ejected; items still held in m_LItem are not
            // checked.
            return m_LPackToEject.Count > 0 ||
                m_LItemToEject.Count > 0;
        }

        public override void DoBounceFx()
        {
            // A card shown on the transformer takes the effect in place of the chest model.
            if (m_CreatedGOCard != null)
            {
                m_CreatedGOCard.GetComponentInChildren<BkAutoBounce>().StartBounce();
            }
            else if (m_GO != null)
            {
                m_GO.GetComponentInChildren<BkAutoBounce>().StartBounce();
            }
        }

        public override void DoNoNoFx()
        {
            if (m_CreatedGOCard != null)
            {
                m_CreatedGOCard.GetComponentInChildren<BkAutoBounce>().StartNoNo();
            }
            else if (m_GO != null)
            {
                m_GO.GetComponentInChildren<BkAutoBounce>().StartNoNo();
            }
        }
        
        /// <summary>
        /// Requires at least ten entries in m_LItem, since RemoveRange throws otherwise; entries
        /// beyond ten stay for the caller to handle. The ten GameObjects are destroyed and replaced
        /// by one pack of m_ColumnPowerHigh, which joins that tray's item manager immediately.
        /// </summary>
        public void AddTenItems()
        {
            for (int i = 0; i < 10; i++)
            {
                BkBasketFunc.DestroyGameObject(m_LItem[i].m_GO);
            }
            m_LItem.RemoveRange(0, 10);

            BkItemBase Pack = BkBasket2.Inst.GetCurrentModel().CreateItem(BkModelBk.m_CreatedItemDir, Vector3.zero, m_ColumnPowerHigh, BkItemBase.ModelType.Positiv);
            Pack.SetPos(GetPos());
            Pack.ActivatePhysic(false);
            // Physics stays off and the animation flag stays set until the last step of
            // ActionEjectOnePack clears it.
            Pack.m_IsInAnimation = true;

            BkLevel.Inst.m_TrayMgr.GetTray(m_ColumnPowerHigh, 0).m_TrayItemMgr.AddItem(Pack);
            m_LPackToEject.Add(Pack);

            // Stays hidden until EjectPack reveals it.
            HideItem(Pack, true);
        }

        public void EjectPack()
        {
            if (m_LPackToEject.Count == 0)
            {
                return;
            }
            ActionParallel ASOut = new ActionParallel();

            ActionSerie AS = new ActionSerie();
            AS.AddAction(new ActionWait(0.03f));
            ActionDelegate AD = new ActionDelegate();
            AD.StartActionEvent += delegate ()
            {
            };
            AS.AddAction(AD);
            ASOut.AddAction(AS);

            for (int i = 0; i < m_LPackToEject.Count; i++)
            {
                // The static counter, not i, picks the landing slot, so consecutive packs, even
                // from separate calls, go to different wheel slots.
                ASOut.AddAction(new ActionEjectOnePack(m_LPackToEject[i], m_Visual_CountPackForEjection++, this));
            }
            // Packs are revealed and the queue is emptied before the flights start; each action
            // keeps its own reference to its pack.
            HideItem(m_LPackToEject, false);
            m_LPackToEject.Clear();
            m_ActionMgr.Add(ASOut);
        }

        /// <summary>
        /// Breaks one pack into ten lower-column items. Items still waiting in m_LItem are first
        /// returned to the lower tray at full size and ejected at once. The ten new items are
        /// registered with the lower tray immediately but stay hidden in m_LItemToEject, because
        /// this method does not eject them.
        /// </summary>
        public void AddPack()
        {
            if (m_LItem.Count > 0)
            {
                BkTray Tray = BkLevel.Inst.m_TrayMgr.GetTray(m_ColumnPowerLow, 0);
                for (int i = 0; i < m_LItem.Count; i++)
                {
                    var Item = m_LItem[i];
                    Tray.m_TrayItemMgr.AddItem(Item);
                    m_LItemToEject.Add(Item);
                    // Restores full size, since BkTransfo2Mgr shows the hand's items at half scale
                    // near a transformer.
                    Item.m_GO.transform.localScale = Vector3.one;
                }
                m_LItem.Clear();
                
                Eject10Item();
            }
            for (int i = 0; i < 10; i++)
            {
                BkItemBase Item = BkBasket2.Inst.GetCurrentModel().CreateItem(BkModelBk.m_CreatedItemDir, Vector3.zero, m_ColumnPowerLow, BkItemBase.ModelType.Positiv);
                Item.SetPos(GetPos());
                Item.ActivatePhysic(false);
                Item.m_IsInAnimation = true;

                BkLevel.Inst.m_TrayMgr.GetTray(m_ColumnPowerLow, 0).m_TrayItemMgr.AddItem(Item);
                HideItem(Item, true);
                m_LItemToEject.Add(Item);
            }
        }

        public void Eject10Item()
        {
            if (m_LItemToEject.Count == 0)
            {
                return;
            }
            ActionParallel ASOut = new ActionParallel();

            ActionSerie AS = new ActionSerie();
            AS.AddAction(new ActionWait(0.03f));
            ActionDelegate AD = new ActionDelegate();
            AD.StartActionEvent += delegate ()
            {
            };
            AS.AddAction(AD);
            ASOut.AddAction(AS);

            for (int i = 0; i < m_LItemToEject.Count; i++)
            {
                // The index picks one of ten wheel slots, so a batch of ten fills the ring once.
                ASOut.AddAction(new ActionEjectOneItem(m_LItemToEject[i], i, this));
            }
            HideItem(m_LItemToEject, false);
            m_LItemToEject.Clear();
            m_ActionMgr.Add(ASOut);
        }

        /// <summary>
        /// Hiding only deactivates each item's GameObject; the lists are left as they are.
        /// </summary>
        public void HideItem(List<BkItemBase> items, bool hide)
        {
            foreach (var item in items)
            {
                item.gameObject.SetActive(!hide);
            }
        }

        public void HideItem(BkItemBase item, bool hide)
        {
            item.gameObject.SetActive(!hide);
        }
    }

    /// <summary>
    /// Flies one pack from the transformer to a spread-out spot in the higher column's tray, then
    /// hands it back to normal handling.
    /// </summary>
    public class ActionEjectOnePack : ActionBase
    {
        private BkItemBase m_Pack;
        private ActionSerie ASOut = new ActionSerie();

        public ActionEjectOnePack(BkItemBase _Pack, int _Number, BkTransfo2 _transfo)
        {
            m_Pack = _Pack;
            BkTray Tray = BkLevel.Inst.m_TrayMgr.GetTray(_transfo.m_ColumnPowerHigh, 0);
            // The target is centered between the tray's intern max and extern min corners.
            Vector3 TrayCenter = (Tray.GetGlobalInternMax() + Tray.GetGlobalExternMin()) * 0.5f;
            Vector2 WheelPos = Vector2.zero;
            // Counter 0 lands at the center; 1 to 9 take wheel slots 0 to 8, and 10 wraps back to
            // slot 0.
            if (_Number > 0)
            {
                WheelPos = BkHandFunc.PosInWheel((_Number - 1) % 9, 9, Tray.GetInternWidth() / 3f);
            }
            // Random jitter of up to a fifteenth of the tray width on each axis, then pulled
            // inside the tray by FindNearestGlobalInternPos.
            float Factor = Tray.GetInternWidth() / 15f;
            Vector3 Pos = TrayCenter + new Vector3(WheelPos.x, WheelPos.y, 0f) + new Vector3(Random.Range(-Factor, Factor), Random.Range(-Factor, Factor), 0f);
            Pos = Tray.FindNearestGlobalInternPos(Pos);
            // Set to the transformer now and again when the sequence starts, so the flight begins
            // from where the transformer is at that moment.
            m_Pack.gameObject.transform.position = _transfo.GetPos();

            ASOut.AddAction(new ActionWait(0.01f));
            ActionDelegate AD = new ActionDelegate();
            AD.StartActionEvent += delegate ()
            {
                m_Pack.gameObject.transform.position = _transfo.GetPos();
            };
            ASOut.AddAction(AD);
            ActionMoveGameObject AMGO = new ActionMoveGameObject(m_Pack.gameObject, Ease.QuartInOut, Pos, 0.25f);
            ASOut.AddAction(AMGO);
            ActionDelegate AD1 = new ActionDelegate();
            // Final step: clears the animation flag and removes the pack from m_LPackToEject if it
            // is still there.
            AD1.StartActionEvent += delegate ()
            {
                m_Pack.m_IsInAnimation = false;
                _transfo.m_LPackToEject.Remove(m_Pack);
            };
            ASOut.AddAction(AD1);
        }

        public override void StartAction()
        {
            base.StartAction();
            ASOut.StartAction();
        }

        /// <summary>
        /// Finishes when the inner sequence finishes.
        /// </summary>
        public override bool Update_LL()
        {
            return ASOut.Update_LL();
        }
    }

    /// <summary>
    /// Same flight for one lower-column item, aimed at wheel slot i of 10 around the center of the
    /// lower tray's interior, with the target fixed at construction.
    /// </summary>
    public class ActionEjectOneItem : ActionBase
    {
        private BkItemBase m_Item;
        private ActionSerie ASOut = new ActionSerie();

        public ActionEjectOneItem(BkItemBase _item, int i, BkTransfo2 _transfo)
        {
            m_Item = _item;
            BkTray Tray = BkLevel.Inst.m_TrayMgr.GetTray(_transfo.m_ColumnPowerLow, 0);
            Vector3 TrayCenter = (Tray.GetGlobalInternMax() + Tray.GetGlobalInternMin()) * 0.5f;
            ASOut.AddAction(new ActionWait(0.01f));

            ActionDelegate AD = new ActionDelegate();
            AD.StartActionEvent += delegate ()
            {
                m_Item.gameObject.transform.position = _transfo.GetPos();
            };
            ASOut.AddAction(AD);
            
            Vector2 WheelPos = BkHandFunc.PosInWheel(i, 10, Tray.GetInternWidth() / 3f);
            float Factor = Tray.GetInternWidth() / 15f;
            Vector3 Pos = TrayCenter + new Vector3(WheelPos.x, WheelPos.y, 0f) + new Vector3(Random.Range(-Factor, Factor), Random.Range(-Factor, Factor), 0f);
            Pos = Tray.FindNearestGlobalInternPos(Pos);
            ActionMoveGameObject AMGO = new ActionMoveGameObject(m_Item.gameObject, Ease.QuartInOut, Pos, 0.25f);
            ASOut.AddAction(AMGO);
            ActionDelegate AD1 = new ActionDelegate();
            AD1.StartActionEvent += delegate ()
            {
                m_Item.m_IsInAnimation = false;
                _transfo.m_LItemToEject.Remove(m_Item);
            };
            ASOut.AddAction(AD1);
        }

        public override void StartAction()
        {
            base.StartAction();
            ASOut.StartAction();
        }

        public override bool Update_LL()
        {
            return ASOut.Update_LL();
        }
    }
}
