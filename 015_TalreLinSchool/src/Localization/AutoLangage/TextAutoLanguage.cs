/*
 * Shows a localized string on whichever text component the object carries, refreshed through
 * AutoLanguageBase. Targets can be set in the inspector, and otherwise Start finds one. Refresh
 * looks the key up in LegacyLocalizationManager and writes the result to every assigned target.
 */
using UnityEngine;
using UnityEngine.Assertions;
using TalreLin.AccountServices.Localization;

namespace TalreLin.School.Localization.AutoLangage
{
    /// <summary>
    /// This class is add on a text i order to update it on the change languag event
    /// </summary>
    public class TextAutoLanguage : AutoLanguageBase<string>
    {
        [SerializeField]
        private TextMesh m_Text = null;

        [SerializeField]
        private TMPro.TextMeshPro m_TextPro = null;

        [SerializeField]
        private TMPro.TextMeshProUGUI m_TextProUGUI = null;

        [SerializeField]
        private UnityEngine.UI.Text m_UIText = null;

        /// <summary>
        /// Exposes only the UI.Text target; it is null when another component type is used.
        /// </summary>
        public UnityEngine.UI.Text Text { get { return m_UIText; } }

        /// <summary>
        /// Detection runs only when no target was assigned. It tries TextMesh, TextMeshPro,
        /// UI.Text, then TextMeshProUGUI and keeps the first found. If none is found, the assertion
        /// fails.
        /// </summary>
        public void Start()
        {
            if( null == m_Text &&
                null == m_TextPro &&
                null == m_TextProUGUI &&
                null == m_UIText )
            {
                m_Text = gameObject.GetComponent<TextMesh>();

                if( null != m_Text ) return;

                m_TextPro = gameObject.GetComponent<TMPro.TextMeshPro>();

                if( null != m_TextPro ) return;

                m_UIText = gameObject.GetComponent<UnityEngine.UI.Text>();

                if( null != m_UIText ) return;

                m_TextProUGUI = gameObject.GetComponent<TMPro.TextMeshProUGUI>();

                if( null != m_TextProUGUI ) return;

                Assert.IsTrue( false );
            }
        }

        protected override void Refresh( string _itm )
        {
            base.Refresh( _itm );

            SetLocalizedText( LegacyLocalizationManager.Get( _itm ) );
        }

        /// <summary>
        /// Writes to each non-null target, so several assigned components all show the same text.
        /// </summary>
        protected void SetLocalizedText( string _txt )
        {
            if( null != m_Text )
            {
                m_Text.text = _txt;
            }

            if( null != m_UIText )
            {
                m_UIText.text = _txt;
            }

            if( null != m_TextPro )
            {
                m_TextPro.text = _txt;
            }

            if( null != m_TextProUGUI )
            {
                m_TextProUGUI.text = _txt;
            }
        }
    }
}
