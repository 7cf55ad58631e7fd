/*
 * Wraps a valuable with a touch collider and a second display built from PointiRodDsp. Init binds
 * the wrapper to the valuable: it roots the Touchable at the valuable, moves onto its position,
 * fits the box collider to its renderer and creates a hidden PointiRodDsp child sized by the
 * valuable's integer value. SetPointiMode then swaps which of the two is visible, and SetVertical
 * turns the PointiRodDsp. Both need Init to have run first, because m_Pointi is created there.
 */
using TalreLin.School.Core.Tools.Nums.Scripts;
using UnityEngine;
using Zenject;
using TalreLin.School.Core.Valuables.Scripts;
using System;

namespace TalreLin.School.Activities.NumberBond3_Sandbox
{
    public class ModelTouch : MonoBehaviour
    {
        [Inject] private IInstantiator instantiator;

        public TalreLin.School.Core.Valuables.Scripts.ValuableBase m_Vlb;

        [SerializeField] private BoxCollider m_BxCol;
        [SerializeField] private Touchable m_Tch;

        [SerializeField] private PointiRodDsp m_PointiPrefab;
        private PointiRodDsp m_Pointi;

        public Action<ValuableBase> m_OnTouch;

        private bool m_DspPointi;
        public bool IsX => m_DspPointi;

        public Touchable Tch
        {
            get { return m_Tch; }
        }

        public void Init(ValuableBase _vlb)
        {
            m_Vlb = _vlb;

            m_Tch.SetRoot(m_Vlb.gameObject);

            transform.position = m_Vlb.transform.position;

            m_BxCol.FitWithRenderer(m_Vlb.gameObject);

            m_Tch.m_TouchDown += OnTouchDown;

            m_Pointi = instantiator.InstantiatePrefabForComponent<PointiRodDsp>(m_PointiPrefab);
            m_Pointi.transform.SetParent(transform);

            m_Pointi.SetSize(m_Vlb.IntValue);
            m_Pointi.transform.position = m_Vlb.transform.position;

            m_Pointi.gameObject.SetActive(false);
        }

        public void SetVertical(bool _b)
        {
            // True gives 0 degrees about Z and false gives -90, which turns the display a quarter
            // turn clockwise.
            float Ang = _b ? 0 : -90;
            m_Pointi.transform.localEulerAngles = new Vector3(0, 0, Ang);
        }

        void OnTouchDown() { }

        public void SetPointiMode(bool _value)
        {
            // The flag is readable through IsX. Exactly one of the PointiRodDsp and the valuable
            // stays active.
            m_DspPointi = _value;

            m_Pointi.gameObject.SetActive(m_DspPointi);
            m_Vlb.gameObject.SetActive(!m_DspPointi);
        }
    }
}
