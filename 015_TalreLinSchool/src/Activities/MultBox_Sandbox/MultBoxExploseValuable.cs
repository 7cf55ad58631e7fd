/*
 * Splits a valuable that sits in the left area into smaller valuables of the same total. The table
 * gives two or five equal parts for each supported value; the object keeps the first part and its
 * movement creates children for the rest. Values outside the table give an empty list, and nothing
 * happens.
 */
using TalreLin.School.Core.Valuables.Scripts;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.School.Activities.MultBox_Sandbox
{
    public class MultBoxExploseValuable : MonoBehaviour
    {
        [Inject] IInstantiator instantiator;

        public ValuableBase m_Vlb;
        public float m_LastClic;

        void Start()
        {
            m_Vlb = this.gameObject.GetComponent<ValuableBase>();
        }

        List<int> GetLValueDecomposition(int _StartingValue)
        {
            List<int> _RetVal = new List<int>();

            // For example 50 gives five 10s and 1000 gives two 500s; any value not listed returns
            // an empty list.
            if (_StartingValue == 2)
            {
                _RetVal.AddRange(new int[] { 1, 1 });
            }
            if (_StartingValue == 5)
            {
                _RetVal.AddRange(new int[] { 1, 1, 1, 1, 1 });
            }
            if (_StartingValue == 10)
            {
                _RetVal.AddRange(new int[] { 5, 5 });
            }
            if (_StartingValue == 20)
            {
                _RetVal.AddRange(new int[] { 10, 10 });
            }
            if (_StartingValue == 50)
            {
                _RetVal.AddRange(new int[] { 10, 10,10,10,10 });
            }
            if (_StartingValue == 100)
            {
                _RetVal.AddRange(new int[] { 50, 50});
            }
            if (_StartingValue == 200)
            {
                _RetVal.AddRange(new int[] { 100, 100 });
            }
            if (_StartingValue == 500)
            {
                _RetVal.AddRange(new int[] { 100, 100, 100, 100, 100 });
            }
            if (_StartingValue == 1000)
            {
                _RetVal.AddRange(new int[] { 500, 500 });
            }

            return _RetVal;
        }

        public void Explose()
        {
            MultBoxMovement _MBM = m_Vlb.gameObject.GetComponentRecu<MultBoxMovement>();

            // Valuables outside the left area are never split.
            if (_MBM.m_CurrentArea != MultBoxMachine.Area.OnLeft) return;

            // The value is rounded first, so 9.6 is treated as 10 and becomes [5, 5].
            List<int> _ADecomposition = GetLValueDecomposition(Mathf.RoundToInt(m_Vlb.Value));

            if (_ADecomposition.Count == 0) return;

            // The object reuses the first part as its own value, so splitting 100 leaves it at 50
            // and creates one child of 50.
            m_Vlb.SetValue(_ADecomposition[0], 1000f);
            _ADecomposition.RemoveAt(0);

            // The remaining parts become children placed in the same area as the original.
            _MBM.CreateChildren(_ADecomposition, _MBM.m_CurrentArea);
        }
    }
}
