/*
 * Title bar variant that shows the theme name, a chapter icon and the session's global index
 * instead of a session title. Init stores the icons and anchors the bar near the top of its
 * parent. Refresh reads those icons, so Init must run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Localization.Bridge;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Hub.Customizable {
    public class ThemeWithoutSessionLinker : MonoBehaviour, ITitleBar {
        
        #region Injected Fields
        [Inject] private ICurriculum curriculum;
        #endregion

        #region Unity Fields
        [SerializeField] private Text theme;
        [SerializeField] private Image icon;
        [SerializeField] private Text sessionIndex;
        #endregion

        private List<Sprite> icons;

        void ITitleBar.Init(List<Sprite> icons) {
            this.icons = icons;
            RectTransform rectTransform = this.transform as RectTransform;
            // Anchored horizontally from 28.45% to 75.6% of the parent's width at its top edge,
            // and 42 units tall, from 79.5 to 37.5 units below that edge.
            rectTransform.offsetMin = new Vector2(+1.5f, -79.5f);
            rectTransform.offsetMax = new Vector2(+1.5f, -37.5f);
            rectTransform.anchorMin = new Vector2(0.2845f, 1);
            rectTransform.anchorMax = new Vector2(0.756f, 1);
        }

        void ITitleBar.Refresh(int chapterId, int themeInChapterId, int sessionInThemeId) {
            IThemeInfo themeInfo = this.curriculum.Chapters[chapterId].Themes.ToList()[themeInChapterId];
            ISessionInfo sessionInfo = themeInfo.Sessions.ToList()[sessionInThemeId];
            theme.text = HubLocalizationUtility.GetTheme(themeInfo.Name);
            // The icon is chosen by the session's own chapter index, not by chapterId. An index
            // past the list falls back to the first icon: with 3 icons, chapter 5 uses icons[0].
            icon.sprite = sessionInfo.Theme.Chapter.Index < this.icons.Count ? this.icons[sessionInfo.Theme.Chapter.Index] : this.icons[0];
            sessionIndex.text = sessionInfo.GetGlobalIndex().ToString();
        }
    }
}
