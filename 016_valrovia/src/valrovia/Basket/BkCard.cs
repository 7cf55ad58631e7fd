/*
 * Attaches a single integer value, m_Value, to a card GameObject.
 */
using UnityEngine;
using Zenject;

namespace VALROVIA.Basket
{
    public class BkCard : MonoBehaviour
    {
        public int m_Value = 0;
        
    }
}
