/*
 * Groups themes into one chapter of a curriculum, keeping the chapter's own theme list, the
 * curriculum's flat theme list and each theme's back reference in step.
 */
namespace TalreLin.School.Core.Curriculum
{
    using System;
    using System.Collections.Generic;

    using UnityEngine;

    [Serializable]
    public class ChapterInfo : IChapterInfo
    {
        [SerializeReference]
        private ICurriculum curriculum;

        public int Index => curriculum.Chapters.IndexOf(this);

        [SerializeReference]
        private List<IThemeInfo> themes = new List<IThemeInfo>();

        public List<IThemeInfo> Themes { get => themes; set => themes = value; }

        public ICurriculum Curriculum { get => curriculum; set => curriculum = value; }

        public void Add(ThemeInfo theme)
        {
            Themes.Add(theme);
            // Curriculum must be set before Add, because its theme list is used here.
            curriculum.Themes.Add(theme);
            theme.Chapter = this;
        }
    }
}
