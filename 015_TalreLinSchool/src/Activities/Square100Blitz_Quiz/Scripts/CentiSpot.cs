/*
 * A ValuableSpot bound to a NumBox100: placing a card on it writes the card's value into the
 * matching place of the box's current number.
 */
using UnityEngine;
using TalreLin.School.Core.Valuables.Scripts;
using TalreLin.School.Core.Tools.Centinette;

namespace TalreLin.School.Activities.Square100Blitz_Quiz.Scripts
{
    public class CentiSpot : ValuableSpot
    {
        [SerializeField]
        private NumBox100 m_NBx;

        void Start()
        {
        }

        public override void SetVlb(ValuableBase _vlb)
        {
            base.SetVlb(_vlb);
            SetCentiVallue(_vlb.IntValue);
        }

        /// <summary>
        /// Starts from the box's present digits and replaces places according to the length of
        /// _val: one digit sets units, two digits set tens and clear hundreds, and three digits set
        /// tens and hundreds. With the box at 347, 5 gives 345, 60 gives 67 and 200 gives 207.
        /// </summary>
        public void SetCentiVallue(int _val)
        {
            int u = 0, d = 0, c = 0;
            string a = m_NBx.IntValue.ToString("000");

            if (a.Length > 0)
                u = int.Parse(a[a.Length - 1].ToString());
            if (a.Length > 1)
                d = int.Parse(a[a.Length - 2].ToString()) * 10;
            if (a.Length > 2)
                c = int.Parse(a[a.Length - 3].ToString()) * 100;


            string str = _val.ToString();
            if (str.Length == 1)
            {
                u = int.Parse(str[str.Length - 1].ToString());
            }
            else if (str.Length == 2)
            {
                d = int.Parse(str[str.Length - 2].ToString()) * 10;
                c = 0;
            }
            else if (str.Length == 3)
            {
                d = int.Parse(str[str.Length - 2].ToString()) * 10;
                c = int.Parse(str[str.Length - 3].ToString()) * 100;
            }

            m_NBx.SetValue(u + d + c);
        }
    }
}
