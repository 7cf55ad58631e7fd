/*
 * Holds a product's price and sprite. SetPrice writes the price to the Etiquette label and
 * notifies m_OnValueChange and m_EvtValueChange. Start calls it with the serialized price, so the
 * label matches from load and listeners fire once. Init sets the sprite before the price.
 */
using System;
using UnityEngine;
using TalreLin.School.Activities.VendingMoney_Sandbox;

namespace TalreLin.School.Core.Tools.MoneyMachine
{
    public class VendingItem : MonoBehaviour
    {
        [SerializeField] private int m_Price;
        public int Price { get { return m_Price; } }

        [SerializeField] private Sprite m_Tex;

        [SerializeField] private Etiquette m_Etq;
        public Etiquette Etq { get { return m_Etq; } }


        [SerializeField] private SpriteRenderer m_SptRnd;
        public Sprite Tex { get { return m_Tex; } }

        public Action<int> m_OnValueChange;
        public EventInt m_EvtValueChange;


        void Start()
        {
            SetPrice(m_Price);
        }

        public void Init(Sprite _sptr,int _price)
        {
            SetSprite(_sptr);
            SetPrice(_price);
        }

        public void SetSprite(Sprite _sptr)
        {
            m_Tex = _sptr;
            m_SptRnd.sprite = m_Tex;
        }
        
        public void SetPrice(int _price)
        {
            m_Price = _price;
            m_Etq.SetPrice(m_Price);
            if (m_OnValueChange != null)
                m_OnValueChange(m_Price);
            if (m_EvtValueChange != null)
                m_EvtValueChange.Invoke(m_Price);
        }
    }
}
