/*
 * Cycles a VendingItem through a list of sprites and prices each time the Touchable reports a
 * touch release, and pushes the current item to whichever vending machines are assigned. Prices
 * can also be shifted or scaled for every entry at once, and the change shows right away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace TalreLin.School.Core.Tools.MoneyMachine
{
    public class VendingOutput2 :  MonoBehaviour
    {
        
        [SerializeField] private VendingItem m_VItem;
        [SerializeField] private VendingMachine m_VM;
        [SerializeField] private VendingMachine2 m_VM2;
        [SerializeField] private Touchable m_Tch;
        [SerializeField] private List<Sprite> m_LTex=new List<Sprite>();
        [SerializeField] private List<int> m_LPrice =new List<int>();
        public int m_VM2Idx;

        public float m_Fct = 1;
		int m_CurrentIdx;
        void Start(){
			m_Tch.m_TouchUp += Next;
			Compute ();
        }

        void Next(){
			// Wraps back to 0 after the last sprite: with 3 sprites, index 2 goes to 0.
			m_CurrentIdx = ((int)((m_CurrentIdx+1f)))%(m_LTex.Count); 
			Compute ();
        }

		void Compute(){
            Refresh();
		}

        /// <summary>
        /// m_LPrice needs an entry for every index of m_LTex. Null machines are skipped, so either
        /// machine or both may be assigned.
        /// </summary>
        void Refresh()
        {

            m_VItem.Init(m_LTex[m_CurrentIdx], m_LPrice[m_CurrentIdx]);
            if (m_VM != null)
            {

              m_VM.m_CurrentItm = m_VItem;
              m_VM.m_PriceObj = m_VItem.Price;
            }

            if (m_VM2 != null)
            {
                // m_VM2Idx selects which slot of the second machine receives the item.
                m_VM2.SetItems(m_VItem, m_VM2Idx);
            }
        }

        /// <summary>
        /// Shifts every price (2 and 5 plus 3 become 5 and 8), then refreshes the shown item.
        /// </summary>
        public void AddToPrices(int _HowMuch)
        {

            for (int i = 0; i < m_LPrice.Count; i++)
            {
                m_LPrice[i] = m_LPrice[i] + _HowMuch;
            }

            Refresh();

        }


        /// <summary>
        /// Scales every price (2 and 5 times 2 become 4 and 10), then refreshes.
        /// </summary>
        public void MultiplyPrices(int _fact)
        {

            for (int i = 0; i < m_LPrice.Count; i++)
            {
                m_LPrice[i] = m_LPrice[i] *_fact;
            }

            Refresh();

        }
    }
}
