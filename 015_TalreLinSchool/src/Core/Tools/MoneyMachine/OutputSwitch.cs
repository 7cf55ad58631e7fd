/*
 * Lets a touch cycle through the payout coin sizes in m_LOutput. The selected size is pushed to
 * m_Machine through SetOutput and shown both as a sample valuable packed into m_BoxCl and as text
 * scaled by the machine's m_Fct. Start hooks the touch and shows the first size; SetChanges
 * replaces the list and goes back to the first entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using VALROVIA.Core;
using TalreLin.School.Core.Valuables.Scripts;

namespace TalreLin.School.Core.Tools.MoneyMachine
{
    public class OutputSwitch : MonoBehaviour
    {
        [Inject] private IInstantiator instantiator;

        [SerializeField] private MoneyMachineBase m_Machine;
        [SerializeField] private Touchable m_Tch;
        [SerializeField] private TextMesh m_Text;

        [SerializeField] public List<float> m_LOutput = new List<float>();
        private int m_CurrentIdx = 0;

        [SerializeField] public ValuableBase m_VlbPrefab;
        [SerializeField] private BoxCollider m_BoxCl;

        private ValuableBase m_CurrentVlb;

        /// <summary>
        /// Returns a copy, so callers cannot change m_LOutput through it.
        /// </summary>
        public List<float> LChanges { get => new List<float>(m_LOutput); }

        void Start()
        {
            m_Tch.m_TouchUp += Next;
            Compute();
        }

        void Next()
        {
            m_Machine.Cligne();
            // Wraps around: with three sizes, index 2 moves to 0. The machine blinks on every
            // switch.
            m_CurrentIdx = (m_CurrentIdx + 1) % m_LOutput.Count;
            Compute();
        }

        public void SetMoney(ValuableBase _vlb)
        {
            m_VlbPrefab = _vlb;
            // Rebuilds only when a sample already exists; otherwise Compute creates one from the
            // new prefab later.
            if (m_CurrentVlb != null)
            {
                Destroy(m_CurrentVlb.gameObject);

                m_CurrentVlb = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
                m_CurrentVlb.transform.parent = transform;

                m_CurrentVlb.gameObject.DestroyAll<BoxCollider>();
                Compute();
            }
        }

        public void Compute()
        {
            // With an empty list nothing changes, neither the machine's output nor the display.
            if (m_LOutput.Count > 0)
            {
                if (m_CurrentVlb == null)
                {
                    m_CurrentVlb = instantiator.InstantiatePrefabForComponent<ValuableBase>(m_VlbPrefab);
                    m_CurrentVlb.transform.parent = transform;

                    // The sample keeps no box colliders.
                    m_CurrentVlb.gameObject.DestroyAll<BoxCollider>();
                }
                m_Machine.SetOutput(m_LOutput[m_CurrentIdx]);
                m_CurrentVlb.SetValue(m_LOutput[m_CurrentIdx]);
                new Packer(m_BoxCl).Pack(m_CurrentVlb.LChild);
                Vector3 localPosition = m_CurrentVlb.transform.localPosition;
                // Pushes the packed sample slightly toward negative z within this object's space.
                localPosition.z = -.01f;
                m_CurrentVlb.transform.localPosition = localPosition;

                Refresh();
            }
        }

        void Refresh()
        {
            float fCrt = m_LOutput[m_CurrentIdx];
            fCrt = m_LOutput[m_CurrentIdx] * m_Machine.m_Fct;

            m_Text.text = fCrt.ToString();
        }

        public void SetChanges(List<float> _lint)
        {
            m_LOutput.Clear();
            m_LOutput.AddRange(_lint);
            m_CurrentIdx = 0;

            Compute();
        }
    }
}
