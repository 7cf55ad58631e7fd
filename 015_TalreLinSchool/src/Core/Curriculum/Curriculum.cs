/*
 * Stores a curriculum as three flat serialized lists of chapters, themes and sessions. Position in
 * each list is the global order that the index extensions read. SerializeReference lets Unity
 * store the interface-typed entries polymorphically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Curriculum
{
    [Serializable]
    public class Curriculum : ICurriculum
    {
        [SerializeReference] private List<IChapterInfo> chapters;
        [SerializeReference] private List<IThemeInfo> themes;
        [SerializeReference] private List<ISessionInfo> sessions;

        /// <summary>
        /// Only a chapter gets its Curriculum back-reference set here. Themes and sessions reach
        /// the curriculum through their chapter.
        /// </summary>
        public void Add(IChapterInfo chapter)
        {
            chapter.Curriculum = this;
            Chapters.Add(chapter);
        }

        public void Add(IThemeInfo themeInfo)
        {
            Themes.Add(themeInfo);
        }

        public void Add(ISessionInfo sessionInfo)
        {
            Sessions.Add(sessionInfo);
        }

        /// <summary>
        /// Lists are created on first access, so callers never see null.
        /// </summary>
        public List<IChapterInfo> Chapters => chapters ?? (chapters = new List<IChapterInfo>());
        public List<ISessionInfo> Sessions => sessions ?? (sessions = new List<ISessionInfo>());
        public List<IThemeInfo> Themes => themes ?? (themes = new List<IThemeInfo>());
    }
}
