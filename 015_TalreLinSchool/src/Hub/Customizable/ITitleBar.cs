/*
 * Title bar that is initialized with icons and refreshed with chapter, theme-in-chapter and
 * session-in-theme ids.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Hub.Customizable
{
    public interface ITitleBar
    {
        void Init(List<Sprite> icons);

        void Refresh(int chapterId, int themeInChapterId, int sessionInThemeId);
    }
}
