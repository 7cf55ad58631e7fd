/*
 * Turns an amount of money into coin quads. Compute rounds the value to two decimals, counts coins
 * greedily through m_LCoindsValue in list order, and creates one quad per coin. Each quad uses the
 * texture at its denomination's index, and m_LCoins records that coin's value. It then fires the
 * computed callbacks, packs the coins and, if m_AdaptCollider is set, fits each listed collider to
 * the rendered root. Split turns an amount of several coins into one new valuable per coin.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace TalreLin.School.Core.Valuables.Scripts
{
    /// <summary>
    /// Valuable coins
    /// </summary>
    public class ValuableCoins : ValuableWithXray
    {
        [SerializeField]
        protected List<float> m_LCoindsValue = new List<float>();

        [SerializeField]
        private string m_Devise = "";

        [SerializeField]
        private List<BoxCollider> m_LBxCol = new List<BoxCollider>();

        [SerializeField]
        private Touchable m_Tch;
        [SerializeField]
        private bool m_AdaptCollider;
        [SerializeField]
        private float m_DgblFct = 1f;

        [SerializeField]
        private List<float> m_LCoins = new List<float>();

        public List<float> LCoins
        {
            get
            {
                return m_LCoins;
            }
        }
        public List<float> LCoindsValue
        {
            get
            {
                return m_LCoindsValue;
            }
        }

        public void ForceValue(float _v)
        {
            m_Value = _v;
        }

        public string Devise
        {
            get { return m_Devise; }
        }

        protected override void Compute(float _Value)
        {

            m_LCoins.Clear();
            this.Clear();

            this.m_Value = (float)Math.Round(_Value, 2);

            float tempVal = this.m_Value;
            List<int> lNb = new List<int>();
            // Greedy per denomination in list order; with 2, 1, 0.5, 0.2 and 0.1, an amount of 3.7
            // gives one each of 2, 1, 0.5 and 0.2.
            for (int i = 0; i < m_LCoindsValue.Count; i++)
            {
                lNb.Add(this.CountCoins(ref tempVal, m_LCoindsValue[i]));
            }

            for (int i = 0; i < lNb.Count; i++)
            {
                for (int j = 0; j < lNb[i]; j++)
                {
                    m_LChild.Add(this.CreateObj(i));
                    m_LCoins.Add(m_LCoindsValue[i]);
                }
            }

            // The callbacks run before the Packer call below.
            if (m_OnComputedLGO != null) m_OnComputedLGO(m_LChild);
            if (m_OnComputed != null) m_OnComputed();

            // Pack coins
            new Packer() { m_AllowFill = false, m_AllowReduce = false, m_Recenter = true, m_FitScale = false }.Pack(m_LChild, null);

            // Collider
            if (m_AdaptCollider)
            {
                for (int i = 0; i < m_LBxCol.Count; i++)
                {
                    if (m_LBxCol[i] != null)
                    {
                        m_LBxCol[i].FitWithRenderer(m_Root.gameObject);
                        // The collider on the Touchable's object is enlarged by m_DgblFct after
                        // fitting.
                        if (m_Tch != null && m_LBxCol[i].gameObject == m_Tch.gameObject) m_LBxCol[i].size *= m_DgblFct;
                    }
                }
            }
        }

        private int CountCoins(ref float _value, float _coin)
        {
            int nb = 0;

            if (_value > 0)
            {
                int precision = CountDecimals(_value);

                nb = Mathf.FloorToInt(_value / _coin);

                if (nb > 0)
                {
                    // The remainder is rounded back to the decimals the amount had, so 3.7 minus a
                    // 2 coin leaves 1.7 without float error.
                    _value -= _coin * nb;
                    _value = (float)Math.Round(_value, precision);
                }
            }

            return nb;
        }

        private int CountDecimals(float _value)
        {
            int ans = 0;
            // Counts decimals through decimal rather than float; 2.35 gives 2 and a whole number
            // gives 0.
            decimal value = Math.Abs((decimal)_value);
            value = value - Math.Floor(value);
            while (value > 0)
            {
                value *= 10;
                value = value - Math.Floor(value);
                ans++;
            }

            return ans;
        }

        /// <summary>
        /// Split this valuable into one valuable per coin.
        /// </summary>
        public List<ValuableCoins> Split()
        {
            List<ValuableCoins> lValuable = new List<ValuableCoins>();

            // A single coin or no coin gives an empty list; each clone is instantiated from this
            // component and set to one coin's value.
            if(this.m_LCoins.Count > 1)
            {
                for (int i = 0; i < this.m_LCoins.Count; i++)
                {
                    ValuableCoins coin = instantiator.InstantiatePrefabForComponent<ValuableCoins>(this);
                    coin.SetValue(this.m_LCoins[i]);
                    lValuable.Add(coin);
                }
            }
            
            return lValuable;
        }

        public float GetOriginalValue()
        {
            // Returns the first coin's value, or the rounded value when no coin was made.
            if(LCoins.Count > 0)
            {
                return LCoins[0];
            }
            
            Debug.Log("GetOriginalValue() does not work as intended in ValuableCoins");
            return Mathf.RoundToInt(Value);
        }
    }
}
