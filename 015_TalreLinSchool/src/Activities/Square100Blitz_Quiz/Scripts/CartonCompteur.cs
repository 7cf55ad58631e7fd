/*
 * Drives a three-digit counter made of units, tens and hundreds CentiNum digits. Awake loads one
 * CentiNumConfig per place from JSON text assets and shows 0. SetValue and Refresh both go through
 * SetValue_LL, which splits the value into digits, styles or hides each place, sets the
 * backgrounds and raises m_OnValueChange. SplitCarton turns the current value into separate
 * place-value cards under a new GameObject, created with the injected instantiator.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.School.Core.Tools.Centinette;

namespace TalreLin.School.Activities.Square100Blitz_Quiz.Scripts
{
    public class CartonCompteur : MonoBehaviour
    {
        /// <summary>
        /// Holds the last value given through SetValue, which Refresh redraws; calling SetValue_LL
        /// directly changes only m_CurrentValue.
        /// </summary>
        private int m_Value = 0;

        [SerializeField]
        private CentiNum m_Unite;
        [SerializeField]
        private CentiNum m_Dizaine;
        [SerializeField]
        private CentiNum m_Centaine;

        [SerializeField]
        private TextAsset m_UniteConf;
        [SerializeField]
        private TextAsset m_DizaineConf;
        [SerializeField]
        private TextAsset m_CentaineConf;

        public CentiNumConfig m_ConfU, m_ConfD, m_ConfC;

        public int m_CurrentValue = 0;
        public int CurrentValue
        {
            get { return m_CurrentValue; }
        }

        public bool m_IsOpen = true;
        public System.Action<int> m_OnValueChange;

        void Awake()
        {
            // The three configs must be loaded before the first SetValue_LL, which passes them to
            // the digits.
            VALROVIA.Persistence.JsonSerializor serializer = new VALROVIA.Persistence.JsonSerializor();
            m_ConfU = serializer.Deserialize<CentiNumConfig>(m_UniteConf.text);
            m_ConfD = serializer.Deserialize<CentiNumConfig>(m_DizaineConf.text);
            m_ConfC = serializer.Deserialize<CentiNumConfig>(m_CentaineConf.text);

            SetValue_LL(0, true);
        }
        public void Refresh(bool _open)
        {
            SetValue_LL(m_Value, _open);
        }
        public void SetValue(int _v)
        {
            m_Value = _v;
            SetValue_LL(_v, m_IsOpen);
        }
        /// <summary>
        /// Reads three characters of the zero-padded string, so the value is expected to be within
        /// 0 to 999; for example, 47 becomes "047", giving u = 7, d = 4 and c = 0.
        /// </summary>
        public void SetValue_LL(int _v, bool _open)
        {
            m_CurrentValue = _v;
            m_IsOpen = _open;
            int u = 0, d = 0, c = 0;
            string a = _v.ToString("000");

            {
                u = int.Parse(a[2].ToString());
                d = int.Parse(a[1].ToString());
                c = int.Parse(a[0].ToString());
            }

            // On an open counter showing a round tens value, the units 0 takes the tens styling:
            // 40 shows its 0 with m_ConfD, while 0 and 7 keep m_ConfU.
            if (_v > 9 && _v % 10 == 0 && _open)
            {
                SetValue(m_Unite, u.ToString(), m_ConfD);
            }
            else
                SetValue(m_Unite, u.ToString(), m_ConfU);

            // The tens digit shows when it is non-zero or when there is a hundreds digit, so 305
            // shows a 0 in the tens place and 5 shows no tens at all.
            if (d != 0 || _v >= 100)
            {
                SetValue(m_Dizaine, d.ToString(), m_ConfD);
                m_Dizaine.gameObject.SetActive(true);
            }
            else
            {
                SetValue(m_Dizaine, "", m_ConfU);
                m_Dizaine.gameObject.SetActive(false);
            }

            if (c != 0)
            {
                m_Centaine.gameObject.SetActive(true);
                SetValue(m_Centaine, c.ToString(), m_ConfC);
            }
            else
            {
                SetValue(m_Centaine, "", m_ConfU);
                m_Centaine.gameObject.SetActive(false);
            }


            // Sets backgrounds by range: 45 lights units and tens, 40 lights tens only, 250 lights
            // hundreds only, and 0 lights units.
            m_Unite.ShowBackground(_v == 0 || (_v %10 != 0));
            m_Dizaine.ShowBackground(_v >= 10 && _v < 100);
            m_Centaine.ShowBackground(_v >= 100);

            m_OnValueChange?.Invoke(m_CurrentValue);
        }

        private void SetValue(CentiNum _c, string _value, CentiNumConfig _conf)
        {
            _c.SetText(_value);
            _c.Configure(_conf);
        }

        /// <summary>
        /// Builds a holder at this counter's position and scale. It adds one card for each non-zero
        /// hundreds and tens place, plus a units card even when that digit is 0, stacked at z 1,
        /// 0.5 and 0. For example, 305 yields cards 300 and 5, and 40 yields 40 and 0. Cards are
        /// appended to the caller's list, and the caller owns the holder.
        /// </summary>
        public GameObject SplitCarton(ref List<VlbCartonEclair> _lVlb)
        {
            GameObject go = new GameObject();
            go.transform.position = transform.position;
            go.transform.localScale = transform.localScale;

            int u = 0, d = 0, c = 0;
            string a = m_CurrentValue.ToString("000");

            if (a.Length > 0)
                u = int.Parse(a[a.Length - 1].ToString());
            if (a.Length > 1)
                d = int.Parse(a[a.Length - 2].ToString()) * 10;
            if (a.Length > 2)
                c = int.Parse(a[a.Length - 3].ToString()) * 100;


            if (c > 0)
            {
                VlbCartonEclair card = instantiator.InstantiatePrefabForComponent<VlbCartonEclair>(m_VlbCtr);
                card.SetValue(c);
                card.transform.SetParent(go.transform);
                card.transform.localScale = Vector3.one;
                card.transform.localPosition = new Vector3(0, 0, 1);
                _lVlb.Add(card);
            }
            
            if (d > 0)
            {
                VlbCartonEclair card = instantiator.InstantiatePrefabForComponent<VlbCartonEclair>(m_VlbCtr);
                card.SetValue(d);
                card.transform.SetParent(go.transform);
                card.transform.localScale = Vector3.one;
                card.transform.localPosition = new Vector3(0, 0, 0.5f);
                _lVlb.Add(card);
            }

            if (u >= 0)
            {
                VlbCartonEclair card = instantiator.InstantiatePrefabForComponent<VlbCartonEclair>(m_VlbCtr);
                card.SetValue(u);
                card.transform.SetParent(go.transform);
                card.transform.localScale = Vector3.one;
                card.transform.localPosition = Vector3.zero;
                _lVlb.Add(card);
            }
            return go;
        }

        /// <summary>
        /// Moves units to +_gap and hundreds to -_gap on x; the tens digit keeps its position.
        /// </summary>
        public void ChangeGapBetweencards(float _gap)
        {
            Vector3 v = m_Unite.transform.localPosition;
            v.x = _gap;
            m_Unite.transform.localPosition = v;

            v = m_Centaine.transform.localPosition;
            v.x = -_gap;
            m_Centaine.transform.localPosition = v;
        }

        [SerializeField]
        VlbCartonEclair m_VlbCtr;
        [global::Zenject.Inject]
        global::Zenject.IInstantiator instantiator;
    }
}
