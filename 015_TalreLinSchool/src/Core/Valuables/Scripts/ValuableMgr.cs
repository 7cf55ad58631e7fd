/*
 * Keeps a list of valuables and sums their integer values. Start registers the objects listed in
 * the inspector, either directly or through an IValuable found on each GameObject; other code can
 * register more later. Count and GetLValuable both run Clean on the list before reading it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Valuables.Scripts
{
    public class ValuableMgr : MonoBehaviour
    {
        [SerializeField]
		private List<ValuableBase> m_LVlbToRegister = new List<ValuableBase> ();
		[SerializeField]
		private List<GameObject> m_LGoToRegister = new List<GameObject> ();
		
        private List<IValuable> m_LVlb = new List<IValuable>();
		
		void Start () {
			m_LVlbToRegister.Clean ();
			for (int i = 0; i < m_LVlbToRegister.Count; i++) {
				RegisterVlbBase (m_LVlbToRegister [i]);
			}
			m_LGoToRegister.Clean ();
			for (int i = 0; i < m_LGoToRegister.Count; i++) {
				RegisterGo (m_LGoToRegister[i]);
			}
		}
		
		public void RegisterIValuable(IValuable _vlb)
        {
            // Null and already-registered valuables are skipped, so each appears once.
            if (_vlb != null && !m_LVlb.Contains(_vlb))
            {
                m_LVlb.Add(_vlb);
            }
        }
		
		public void RegisterVlbBase(ValuableBase _vlb)
        {
            RegisterIValuable(_vlb);
        }
		
		public void RegisterGo(GameObject _go)
        {
            IValuable val = _go.GetInterface<IValuable>();
            
			// GameObjects without an IValuable are ignored.
			if (val != null)
            {
                RegisterIValuable(val);
            }
        }

        public int Count()
        {
            int value = 0;

            m_LVlb.Clean();

            for (int i = 0; i < m_LVlb.Count; i++)
            {
                // Integer values are summed: 3 and 4 give 7.
                value += m_LVlb[i].IntValue;
            }

            return value;
        }

        public List<IValuable> GetLValuable()
        {
            m_LVlb.Clean();

            // Returns the live list rather than a copy, so changes to it alter the registry.
            return m_LVlb;
        }
    }
}
