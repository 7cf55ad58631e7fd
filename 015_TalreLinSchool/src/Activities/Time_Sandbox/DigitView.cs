/*
 * Shows one time fragment as a formatted integer in the attached Text, through the handler
 * returned by GetChangeValueFunction, with a 12-hour display that can be switched at runtime.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.Time_Sandbox
{
    [RequireComponent(typeof(Text))]
    public class DigitView : TimeView
    {
        public delegate int RounderType(float i);


        // Parameters
        [SerializeField]
        private string m_CSharpFormater = "D2";


        /// <summary>
        /// Defaults to truncation toward zero; callers may assign another rounding before values
        /// arrive.
        /// </summary>
        public RounderType Round = v => (int)v;

        ////////////////////////////////////////////////////////////////////////////////


        // Hidden variables
        private Text m_digitText;
        private bool m_force12H;


        // Methods
        private void Awake()
        {
            m_digitText = GetComponent<Text>();
        }

        public override TimeMgrWithEvent.EventType GetChangeValueFunction()
        {
            return SetDigit;
        }

        private void SetDigit(float _newValue)
        {
            // Any value above 12 loses 12 before rounding, so 13.5 becomes 1.5, then 1, shown as
            // "01" with the default "D2".
            if (m_force12H && _newValue > 12)
                _newValue -= 12;

            int newRoundedValue = Round(_newValue);

            // For hours only, a rounded 0 is shown as 12; a value of exactly 12 is not above 12
            // and stays 12.
            if (m_force12H && TimeFragment == TimeFragmentType.Hour && newRoundedValue == 0)
                newRoundedValue = 12;

            m_digitText.text = newRoundedValue.ToString(m_CSharpFormater);
        }

        ////////////////////////////////////////////////////////////////////////////////

        // Public methods
        public void Toggle12H()
        {
            m_force12H = !m_force12H;
        }

        public void Set12HoursMode(bool is_12h)
        {
            m_force12H = is_12h;
        }
    }

}
