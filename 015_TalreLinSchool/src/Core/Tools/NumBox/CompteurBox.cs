/*
 * Shows a whole number on three digit displays for units, tens and hundreds, each given a text and
 * one of two JSON configurations read from text assets in Awake. Awake draws zero and subscribes
 * SetValue to the number box's value-change event, so that box drives the display from then on;
 * OnDestroy removes the handler. Each redraw zero-pads the value and picks, for each digit, its
 * text, its configuration and whether its background shows. The open flag, taken from the bumper
 * when one is set, only changes how the units digit is drawn.
 */
using UnityEngine;
using TalreLin.School.Core.Tools.Centinette;
using TalreLin.School.Core.Tools.Bumper;

using VALROVIA.Persistence;

namespace TalreLin.School.Core.Tools.NumBox
{
    public class CompteurBox : MonoBehaviour
    {
        [SerializeField]
        protected NumBoxBase m_NmBx;
        /// <summary>
        /// Last value passed to SetValue; Refresh redraws from it with a chosen open flag.
        /// </summary>
        private int m_Value;

        [SerializeField]
        private CentiNum m_Unite = null;
        [SerializeField]
        private CentiNum m_Dizaine = null;
        [SerializeField]
        private CentiNum m_Centaine = null;

        [SerializeField]
        private TextAsset m_UniteConf = null;
        [SerializeField]
        private TextAsset m_DizaineConf = null;
        private CentiNumConfig m_ConfU = null;
        private CentiNumConfig m_ConfD = null;

        [SerializeField]
        private Bumper.Bumper m_BumperHideTens = null;

        void Awake()
        {
            JsonSerializor js = new JsonSerializor();
            m_ConfU = js.Deserialize<CentiNumConfig>(m_UniteConf.text);
            m_ConfD = js.Deserialize<CentiNumConfig>(m_DizaineConf.text);

            SetValue_LL(0, true);

            m_NmBx.m_OnValueChange += SetValue;
        }

        void OnDestroy()
        {
            m_NmBx.m_OnValueChange -= SetValue;
        }

        public void Refresh(bool _open)
        {
            SetValue_LL(m_Value, _open);
        }

        public int GetValue()
        {
            return m_Value;
        }

        public void SetValue(int _v)
        {
            m_Value = _v;
            // Without a bumper the display is treated as open.
            SetValue_LL(_v, m_BumperHideTens == null || m_BumperHideTens.IsUp());
        }

        void SetValue_LL(int _v, bool _open)
        {
            int u = 0;
            int d = 0;
            int c = 0;

            // Padding to three characters lets each digit be read by position, e.g. 7 becomes
            // "007", and 105 gives c=1, d=0, u=5.
            string V = _v.ToString("000");
            u = int.Parse(V[2].ToString());
            d = int.Parse(V[1].ToString());
            c = int.Parse(V[0].ToString());

            // Unité
            if (_v > 0 && _v % 10 == 0 && _open)
            {
                // A non-zero multiple of ten shown open, such as 40, draws its units digit with
                // the tens configuration; 0 and closed displays keep the units configuration.
                SetValue(m_Unite, u.ToString(), m_ConfD);
            }
            else
            {
                SetValue(m_Unite, u.ToString(), m_ConfU);
            }
            // Exactly one background shows for any value, the one for its highest place: units
            // below 10, tens from 10 to 99, hundreds from 100.
            m_Unite.ShowBackground(_v < 10);

            // Dizaine
            if (d != 0 || _v >= 100)
            {
                // Tens stay visible when zero once there are hundreds, so 105 reads 1, 0, 5; below
                // 10 the tens are blank.
                SetValue(m_Dizaine, d.ToString(), m_ConfD);
            }
            else
            {
                SetValue(m_Dizaine, "", m_ConfU);
            }
            m_Dizaine.ShowBackground(_v >= 10 && _v < 100);

            // Centaine 
            if (c != 0)
            {
                SetValue(m_Centaine, c.ToString(), m_ConfD);
            }
            else
            {
                SetValue(m_Centaine, "", m_ConfU);
            }
            m_Centaine.ShowBackground(_v >= 100);
        }

        void SetValue(CentiNum _c, string _value, CentiNumConfig _conf)
        {
            _c.SetText(_value);
            _c.Configure(_conf);
        }
    }
}
