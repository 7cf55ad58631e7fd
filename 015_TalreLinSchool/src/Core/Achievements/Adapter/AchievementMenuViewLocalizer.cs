/*
 * At startup, sets fonts on the achievement menu. The first Text found in the viewer gets the
 * default font from settings. The Text under the menu view's child named Toggle gets the localized
 * NumberFont with normal style; a missing Text in either place just leaves that font unchanged.
 */
using TalreLin.AccountServices.Localization;
using UnityEngine;
using UnityEngine.UI;
using VALROVIA.Achievements;
using Zenject;

namespace TalreLin.School.Core.Achievements.Adapter
{
    public class AchievementMenuViewLocalizer : IInitializable
    {
        [Inject] private VALROVIA.Glocalization.LocaleManager localeManager;
        [Inject] private AchievementAdapterSettings settings;
        [Inject] private AchievementMenuViewManager viewManager;
        [Inject] private VALROVIA.Glocalization.LocalizationManager localizationManager;

        public void Initialize()
        {
            ApplyDefaultFont(viewManager);
            ApplyNumberFont(viewManager);
        }

        private void ApplyDefaultFont(AchievementMenuViewManager viewManager)
        {
            Text txt = viewManager.AchievementViewer.GetComponentInChildren<Text>();
            if (txt != null)
            {
                txt.font = settings.defaultFont;
            }

        }

        private void ApplyNumberFont(AchievementMenuViewManager viewManager)
        {
            // The menu view needs a child named exactly Toggle: Transform.Find with a plain name
            // searches only immediate children, and a null result would fail at
            // GetComponentInChildren.
            Text txt = viewManager.AchievementMenuView.transform.Find("Toggle").GetComponentInChildren<Text>();
            if (txt != null)
            {
                Font numberFont = localizationManager.Get<Font>("NumberFont");
                txt.font = numberFont;
                txt.fontStyle = FontStyle.Normal;
            }
        }
    }
}
