/*
 * Title bar that shows the theme name, the session title and a session identifier for the selected
 * session. Init only places the bar with fixed offsets and ignores the icons. Refresh finds the
 * theme by its position in the chapter and the session by its position in the theme, then fills
 * the three texts.
 */
using System.Collections.Generic;
using System.Linq;
using TalreLin.School.Core.Curriculum;
using TalreLin.School.Localization.Bridge;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.School.Hub.Customizable {
    public class ThemeWithSessionLinker : MonoBehaviour, ITitleBar {
        
        #region Injected Fields
        [Inject] private ICurriculum curriculum;
        [Inject] private HubConfig hubConfig;
        #endregion

        #region Unity Fields
        [SerializeField] private Text theme;
        [FormerlySerializedAs("session")] [SerializeField] private Text sessionTitle;
        [SerializeField] private Text id;
        #endregion

        void ITitleBar.Init(List<Sprite> icons) {
            RectTransform rectTransform = this.transform as RectTransform;
            // Fixed offsets from the anchors make the bar 442 units wide and 91 tall, from 104 to
            // 13 units below the anchor.
            rectTransform.offsetMin = new Vector2(-221, -104);
            rectTransform.offsetMax = new Vector2(+221, -13);
        }

        void ITitleBar.Refresh(int chapterId, int themeInChapterId, int sessionInThemeId) {
            // Indices are positions in enumeration order; an index past the end throws.
            IThemeInfo themeInfo = this.curriculum.Chapters[chapterId].Themes.ToList()[themeInChapterId];
            ISessionInfo sessionInfo = themeInfo.Sessions.ToList()[sessionInThemeId];
            theme.text = HubLocalizationUtility.GetTheme(themeInfo.Name);
            sessionTitle.text = HubLocalizationUtility.GetSessionTitle(sessionInfo.Name);
            // How the identifier is formatted depends on the injected hubConfig.
            id.text = sessionInfo.GetHumanName(hubConfig);
        }
    }
}
