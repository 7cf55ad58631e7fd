/*
 * Holds five palettes of four colours and publishes the selected drawing colour and background
 * through static fields that the drawing code reads. Start parses the palettes, selects palette 0
 * and colour 0, and tints the colour buttons. NextArrayColor cycles palettes while keeping the
 * colour index, so the same button picks the matching slot in the new palette.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Activities.GeometryTransformation_Sandbox
{
    public class SymmetryColor : MonoBehaviour        {
        /// <summary>
        /// The first palette is built in code; the other four are filled from HTML colour strings
        /// in Start, so they hold no colours before Start runs.
        /// </summary>
        private Color[] AColor1 = { new Color(1, 0, 0), new Color(0, 1, 0), new Color(0, 0, 1), new Color(1, 1, 1) };
        private Color[] AColor2 = new Color[4];
        private Color[] AColor3 = new Color[4];
        private Color[] AColor4 = new Color[4];
        private Color[] AColor5 = new Color[4];
        /// <summary>
        /// Static state shared with the drawing components.
        /// </summary>
        public static Color m_CurrentColor;
        public static Color m_CurrentColorBackground;
		private Color[] m_CurrentColorArray;
        private int m_CurrentColorNum;
        private int m_CurrentColorArrayNum;

        // Use this for initialization
        void Start()
        {
            ColorUtility.TryParseHtmlString("#174c4f", out AColor2[0]);
            ColorUtility.TryParseHtmlString("#ff9666", out AColor2[1]);
            ColorUtility.TryParseHtmlString("#ffe184", out AColor2[2]);
            ColorUtility.TryParseHtmlString("#f5eabf", out AColor2[3]);

            ColorUtility.TryParseHtmlString("#b9d40b", out AColor3[0]);
            ColorUtility.TryParseHtmlString("#de264c", out AColor3[1]);
            ColorUtility.TryParseHtmlString("#f0788c", out AColor3[2]);
            ColorUtility.TryParseHtmlString("#f6b1c3", out AColor3[3]);

            ColorUtility.TryParseHtmlString("#685c79", out AColor4[0]);
            ColorUtility.TryParseHtmlString("#da727e", out AColor4[1]);
            ColorUtility.TryParseHtmlString("#ffbc67", out AColor4[2]);
            ColorUtility.TryParseHtmlString("#ffffff", out AColor4[3]);

            ColorUtility.TryParseHtmlString("#1fcecb", out AColor5[0]);
            ColorUtility.TryParseHtmlString("#ffda67", out AColor5[1]);
            ColorUtility.TryParseHtmlString("#ec4863", out AColor5[2]);
            ColorUtility.TryParseHtmlString("#ffffff", out AColor5[3]);
            // Palettes must be filled before selecting one, and a palette must be selected before
            // SetCurrentColor indexes into it.
            SetCurrentArrayColor(0);
            SetCurrentColor(0);
            ShowColorOnButtons();
		}

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Any index other than 1 to 4 falls back to the first palette. Slot 3 of each palette
        /// becomes the background. That value only holds until SetCurrentColor next runs, because
        /// SetCurrentColor sets the background to white.
        /// </summary>
        public void SetCurrentArrayColor(int i)
        {
            m_CurrentColorArrayNum = i;
			m_CurrentColorArray = AColor1;
            if (i == 1)
                m_CurrentColorArray = AColor2;
            if (i == 2)
                m_CurrentColorArray = AColor3;
            if (i == 3)
                m_CurrentColorArray = AColor4;
            if (i == 4)
                m_CurrentColorArray = AColor5;

            m_CurrentColorBackground = m_CurrentColorArray[3];
        }

        public void NextArrayColor()
        {
            m_CurrentColorArrayNum++;
            // Wraps from 4 back to 0, so the cycle is 0,1,2,3,4,0.
            m_CurrentColorArrayNum %= 5;
            SetCurrentArrayColor(m_CurrentColorArrayNum);
            SetCurrentColor(m_CurrentColorNum);
            ShowColorOnButtons();
        }

        /// <summary>
        /// The index must be 0 to 3, since each palette has four entries.
        /// </summary>
        public void SetCurrentColor(int i)
        {
            m_CurrentColorNum = i;
            m_CurrentColor = m_CurrentColorArray[i];
            m_CurrentColorBackground = Color.white;
        }

        private void ShowColorOnButtons()
        {
            // Inactive toggles are included. The i-th toggle in hierarchy order takes palette slot
            // i, so more than four toggles would index past the palette. Each toggle needs a child
            // named "Background" with an Image.
            Toggle[] AToggle = transform.GetComponentsInChildren<Toggle>(true);
            for (int i = 0; i < AToggle.Length; i++)
            {
                AToggle[i].transform.Find("Background").gameObject.GetComponent<Image>().color = m_CurrentColorArray[i];
            }
        }
    }
}
