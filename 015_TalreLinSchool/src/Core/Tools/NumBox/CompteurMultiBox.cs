/*
 * Extends the counter to show the sum of several number boxes. Start swaps the inherited handler
 * on the main box for AValueHasChanged and puts that box in the list; AddNumbox adds more boxes,
 * and a change in any of them re-sums all.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TalreLin.School.Core.Tools.NumBox
{
    public class CompteurMultiBox : CompteurBox
    {

        List<NumBoxBase> m_LNumBox = new List<NumBoxBase>();

        // Use this for initialization
        void Start()
        {
            // The inherited Awake has already subscribed SetValue, so it is removed first.
            m_NmBx.m_OnValueChange -= SetValue;
            m_NmBx.m_OnValueChange += AValueHasChanged;
            m_LNumBox.Add(m_NmBx);
        }

        void OnDestroy()
        {
            m_NmBx.m_OnValueChange -= AValueHasChanged;
            for (int i = 0; i < m_LNumBox.Count; i++)
            {
                m_LNumBox[i].m_OnValueChange -= AValueHasChanged;
            }
        }

        public void AddNumbox(NumBoxBase _Numb)
        {
            m_LNumBox.Add(_Numb);
            _Numb.m_OnValueChange += AValueHasChanged;
        }

        /// <summary>
        /// The argument is ignored; each box's Value is rounded and summed, e.g. boxes at 12 and 7
        /// show 19.
        /// </summary>
        public void AValueHasChanged(int V)
        {
            int newValue = 0;
            for (int i = 0; i < m_LNumBox.Count; i++)
            {
                newValue = newValue + Mathf.RoundToInt(m_LNumBox[i].Value);
            }
            SetValue(newValue);
        }
    }
}
