/*
 * Turns the base coin machine into vending machines that sell goods instead of paying out coins of
 * one size. Both Compute_LL overrides compare the inserted total with a price. If the total is
 * enough, they spawn the goods at m_SpwanPos, raise the sell events and return the difference as
 * coins; if not, the inserted total comes back as coins. The resulting objects go through the base
 * EjectAll, so the animation, eye textures and lever handling stay the same. VendingMachine sells
 * one item, and VendingMachine2 sells every entry of m_LCurrenItems.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using VALROVIA.Core;

using TalreLin.School.Core.Valuables.Scripts;


namespace TalreLin.School.Core.Tools.MoneyMachine
{
    public class VendingMachine : MoneyMachineBase
    {
        /// <summary>
        /// Prefab for the plain textured good spawned when no VendingItem is set.
        /// </summary>
        [SerializeField] private Renderer m_GoPRefab;

        public float m_PriceObj = 0f;
        private Texture2D m_TexObj;
        public VendingItem m_CurrentItm;
        [SerializeField] private VendingItem m_VItemPrefab;

        public Action<int> m_OnSell;
        public EventInt m_EvtSell;

#region Compute

        /// <summary>
        /// Spawns the plain good with _t as its material texture and, if m_BornBox is set, passes
        /// it to the good's Dragable.
        /// </summary>
        GameObject CreateObj_LL(Texture _t)
        {
            Renderer rnd = instantiator.InstantiatePrefabForComponent<Renderer>(m_GoPRefab);

            rnd.GetMat().mainTexture = _t;

            if (m_BornBox != null)
            {
                Dragable drg = rnd.gameObject.GetComponentRecu<Dragable>();
                if (drg != null)
                    drg.m_BornBox = m_BornBox;
            }

            return rnd.gameObject;
        }

        /// <summary>
        /// Called by VendingOutput; m_PriceObj is the price that Compute_LL checks.
        /// </summary>
        public void SetObj(Texture2D _tex, float _price)
        {
            m_TexObj = _tex;
            m_PriceObj = _price;
        }

        protected override void Compute_LL()
        {
            // Example: with 7 inserted and a price of 5, diff is 2 and obtain is true, so the good
            // and 2 in change come out. With 3 inserted, obtain is false and all 3 come back.
            float diff = m_CurrentValue - m_PriceObj;
            // The check uses m_PriceObj even when m_CurrentItm is set; m_CurrentItm only decides
            // which good is spawned, as a new copy initialized with its sprite and price.
            bool obtain = m_CurrentValue >= m_PriceObj;
            float valToRend = obtain ?  diff : m_CurrentValue;

            List<GameObject> lGo = new List<GameObject>();

            if (obtain)
            {
                GameObject go = null;
                if (m_CurrentItm != null)
                {
                    VendingItem vItm = instantiator.InstantiatePrefabForComponent<VendingItem>(m_VItemPrefab);
                    vItm.Init(m_CurrentItm.Tex, m_CurrentItm.Price);
                    if (m_BornBox != null)
                    {
                        Dragable drg = vItm.gameObject.GetComponentRecu<Dragable>();
                        if (drg != null)
                            drg.m_BornBox = m_BornBox;
                    }
                    go = vItm.gameObject;
                }
                else
                    go = CreateObj_LL(m_TexObj);

                go.transform.position = m_SpwanPos.transform.position;

                lGo.Add(go);
                // Sell listeners receive the inserted total rounded by IntValue, not the price or
                // the change.
                if (m_OnSell != null)
                    m_OnSell(IntValue);
                if (m_EvtSell != null)
                    m_EvtSell.Invoke(IntValue);
            }

            List<ValuableCoins> lCoins = new List<ValuableCoins>();
            if (valToRend > 0)
            {
                // The cast truncates toward zero, so change of 2.5 becomes one coin of 2. Split
                // may then break that coin into several pieces, which replace the original.
                ValuableCoins vlCoins = CreateCoins_LL((int)valToRend);
                List<ValuableCoins> lvCns = vlCoins.Split();
                if (lvCns.Count > 1)
                {
                    Destroy(vlCoins.gameObject);
                    lCoins.AddRange(lvCns);
                }
                else
                    lCoins.Add(vlCoins);
                lGo.AddRange(lCoins.ToGameObject());
            }

            EjectAll(lGo);
        }
            #endregion Compute
    }

    /// <summary>
    /// Sells several items at once; the price is the sum of the Price of every non-null entry.
    /// </summary>
    public class VendingMachine2 : MoneyMachineBase
    {
        [SerializeField] private Renderer m_GoPRefab;

        public float m_PriceObj = 0f;
        private Texture2D m_TexObj;
        public VendingItem m_CurrentItm;
        /// <summary>
        /// Fixed-size slots: SetItems writes into an existing index and never grows the list.
        /// </summary>
        public List<VendingItem> m_LCurrenItems = new List<VendingItem>();
        [SerializeField] private VendingItem m_VItemPrefab;

        public Action<int> m_OnSell;
        public EventInt m_EvtSell;

        #region Compute

        GameObject CreateObj_LL(Texture _t)
        {
            Renderer rnd = instantiator.InstantiatePrefabForComponent<Renderer>(m_GoPRefab);

            rnd.GetMat().mainTexture = _t;

            if (m_BornBox != null)
            {
                Dragable drg = rnd.gameObject.GetComponentRecu<Dragable>();
                if (drg != null)
                    drg.m_BornBox = m_BornBox;
            }

            return rnd.gameObject;
        }

        public void SetObj(Texture2D _tex, float _price)
        {
            m_TexObj = _tex;
            m_PriceObj = _price;
        }

        protected override void Compute_LL()
        {
            // Null slots add nothing to the price, yet the loop below still spawns a plain
            // m_TexObj good for each of them.
            float sum = 0f;
            for (int i = 0; i < m_LCurrenItems.Count; i++)
                if (m_LCurrenItems[i] != null)
                    sum += m_LCurrenItems[i].Price;

            // Example: items priced 3 and 4 with 10 inserted give a sum of 7 and change of 3. With
            // an empty list the sum is 0, so the purchase succeeds with no goods, the sell events
            // still fire and the whole total comes back as change.
            float diff = m_CurrentValue - sum;
            bool obtain = m_CurrentValue >= sum;
            float valToRend = obtain ? diff : m_CurrentValue;

            List<GameObject> lGo = new List<GameObject>();

            if (obtain)
            {
                for (int i = 0; i<m_LCurrenItems.Count; i++)
                {
                    GameObject go = null;
                    if (m_LCurrenItems[i] != null)
                    {
                        VendingItem vItm = instantiator.InstantiatePrefabForComponent<VendingItem>(m_VItemPrefab);
                        vItm.Init(m_LCurrenItems[i].Tex, m_LCurrenItems[i].Price);
                        if (m_BornBox != null)
                        {
                            Dragable drg = vItm.gameObject.GetComponentRecu<Dragable>();
                            if (drg != null)
                                drg.m_BornBox = m_BornBox;
                        }
                        go = vItm.gameObject;
                    }
                    else
                        go = CreateObj_LL(m_TexObj);

                    go.transform.position = m_SpwanPos.transform.position;

                    lGo.Add(go);
                }
                if (m_OnSell != null)
                    m_OnSell(IntValue);
                if (m_EvtSell != null)
                    m_EvtSell.Invoke(IntValue);
            }

            List<ValuableCoins> lCoins = new List<ValuableCoins>();
            if (valToRend > 0)
            {
                ValuableCoins vlCoins = CreateCoins_LL((int)valToRend);
                List<ValuableCoins> lvCns = vlCoins.Split();
                if (lvCns.Count > 1)
                {
                    Destroy(vlCoins.gameObject);
                    lCoins.AddRange(lvCns);
                }
                else
                    lCoins.Add(vlCoins);
                lGo.AddRange(lCoins.ToGameObject());
            }

            EjectAll(lGo);
        }

        /// <summary>
        /// _idx must already exist in m_LCurrenItems, or the indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void SetItems(VendingItem _item, int _idx)
        {
            m_LCurrenItems[_idx] = _item;
        }
#endregion Compute
        }
}
