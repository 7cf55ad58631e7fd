/*
 * Price tag that stores a float price and shows it on a TextMesh with default float formatting;
 * SetPrice is the only way to change it.
 */
using UnityEngine;

using TalreLin.School.Core.Tools.Nums.Scripts;

namespace TalreLin.School.Activities.VendingMoney_Sandbox
{
    public class Etiquette : MonoBehaviour
    {

        [SerializeField]
        private TextMesh m_Text;
        private float m_Price;

        public float Price {
            get
            {
                return m_Price;
            }
        }

        public void SetPrice(float _price)
        {
            m_Price = _price;
            m_Text.text = m_Price.ToString();
        }

        
    }
}
