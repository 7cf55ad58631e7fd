/*
 * Represents a theme inside a chapter, holding its sessions and registering each added session in
 * the curriculum's flat session list. Indexes are looked up in the chapter's and curriculum's
 * lists on each access.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.School.Core.Curriculum
{
    [Serializable]
    public class ThemeInfo : IThemeInfo
    {
        [SerializeField]string name;
        [SerializeReference] ChapterInfo chapter;
        [SerializeReference] List<ISessionInfo> sessions = new List<ISessionInfo>();

        public int RootIndex => this.Curriculum.Themes.IndexOf(this);

        public ThemeInfo(string name)
        {
            this.name = name;
        }

        public string Name => name;
        public int Index => this.chapter.Themes.IndexOf(this);

        public int ChapterIndex => Chapter.Index;
        public IChapterInfo Chapter
        {
            get => chapter;
            // A value that is not a ChapterInfo is stored as null.
            internal set => chapter = value as ChapterInfo;
        }

        public ICurriculum Curriculum => this.Chapter.Curriculum;
        public List<ISessionInfo> Sessions => sessions;

        public void Add(SessionInfo session)
        {
            // Chapter must be set before Add, since Curriculum is reached through it. Adding
            // sessions in curriculum order keeps the global session numbers in that order.
            this.sessions.Add(session);
            session.theme = this;
            this.Curriculum.Add(session);
        }

        public ISessionInfo GetSession(int sessionId)
        {
            if (sessionId < 0 || sessionId >= sessions.Count)
            {
                throw new ArgumentException($"Invalid session id {sessionId}");
            }

            return sessions[sessionId];
        }
    }
}
