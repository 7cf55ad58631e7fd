/*
 * Title bar that shows one icon per chapter. Init stores the icon list, and each Refresh picks the
 * icon at the chapter index and ignores the theme and session. Subclasses override RefreshFunction
 * to add more content.
 */
using System;
using System.Collections.Generic;
using TalreLin.School.Hub.Customizable;
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class IconOnlyTitleBar : MonoBehaviour, ITitleBar
    {
        [SerializeField] protected Image icon;
        protected List<Sprite> m_icons;

        void ITitleBar.Init(List<Sprite> icons)
        {
            m_icons = icons;
        }

        void ITitleBar.Refresh(int chapterId, int themeInChapterId, int sessionInThemeId)
        {
            RefreshFunction(chapterId);
        }

        protected virtual void RefreshFunction(int chapterId)
        {
            // Rejects indexes past the end; for example, chapterId 3 with three icons throws. Init
            // must run first, because m_icons is unset before that.
            if (chapterId > m_icons.Count - 1)
            {
                throw new ArgumentException("The chapter id " + chapterId + " cannot be found in HubConfig");
            }

            icon.sprite = m_icons[chapterId];
        }
    }
}
