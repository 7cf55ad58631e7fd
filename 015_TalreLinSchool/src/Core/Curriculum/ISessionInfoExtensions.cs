/*
 * Derives a session's positions and labels from where it sits in the curriculum tree: its index in
 * its theme, its place in its chapter and in the whole curriculum, its neighbours across theme
 * boundaries, and dotted display names. Nothing is cached, so every call walks the lists again and
 * results follow the current list order. SessionCodeManager builds its codes from GetHumanName.
 */
using System.Linq;
using TalreLin.School.Hub;

namespace TalreLin.School.Core.Curriculum
{
    public static class ISessionInfoExtensions
    {
        /// <summary>
        /// Turns a zero-based Index into the one-based number shown to users, so 0 becomes 1.
        /// </summary>
        public static int GetHumanIndex(this IIndexedCurriculumNode curriculumNode)
        {
            return curriculumNode.Index + 1;
        }

        public static System.Collections.Generic.IEnumerable<IActivityInfo>
            GetTrackableIntermediateActivities(this ISessionInfo sessionInfo)
        {
            // The query is lazy: filtering runs only when the result is enumerated, and runs again
            // on each enumeration, such as each Count in the session comparer.
            return sessionInfo.Activities.Where(a =>
                IActivityInfoExtensions.IsTrackable(a) && a.AdvancementType == ActivityAdvancementType.Intermediate);
        }

        public static System.Collections.Generic.IEnumerable<IActivityInfo>
            GetTrackableBasicActivities(this ISessionInfo sessionInfo)
        {
            return sessionInfo.Activities.Where(
                a => IActivityInfoExtensions.IsTrackable(a) && a.AdvancementType == ActivityAdvancementType.Basic);
        }

        public static System.Collections.Generic.IEnumerable<IActivityInfo> GetIntermediateActivities(
            this ISessionInfo sessionInfo)
        {
            return sessionInfo.Activities.Where(a => a.AdvancementType == ActivityAdvancementType.Intermediate);
        }

        public static System.Collections.Generic.IEnumerable<IActivityInfo> GetTrackableActivities(
            this ISessionInfo sessionInfo)
        {
            return sessionInfo.Activities.Where(a => IActivityInfoExtensions.IsTrackable(a));
        }

        public static int GetIndex(this ISessionInfo sessionInfo)
        {
            // Position in the theme's session list, or -1 if the session is not in it.
            return sessionInfo.Theme.Sessions.IndexOf(sessionInfo);
        }

        public static int GetHumanIndex(this ISessionInfo sessionInfo)
        {
            return sessionInfo.GetIndex() + 1;
        }

        public static ISessionInfo GetPrevious(this ISessionInfo sessionInfo)
        {
            int index = sessionInfo.GetIndex() - 1;
            // Before the start of its theme, the previous session is the last one of the previous
            // theme, which may be in the previous chapter. That theme must hold at least one
            // session, since Last throws on an empty sequence.
            bool previousInSameTheme = index >= 0 && index < sessionInfo.Theme.Sessions.Count;

            if (!previousInSameTheme)
            {
                IThemeInfo previousTheme = sessionInfo.Theme.Previous();
                if (previousTheme == null) return null;
                return previousTheme.Sessions.Last();
            }

            return sessionInfo.Theme.Sessions[index];
        }

        public static ISessionInfo GetNext(this ISessionInfo sessionInfo)
        {
            int index = sessionInfo.GetIndex() + 1;
            bool nextInSameTheme = index >= 0 && index < sessionInfo.Theme.Sessions.Count;

            if (!nextInSameTheme)
            {
                IThemeInfo nextTheme = sessionInfo.Theme.Next();
                if (nextTheme == null) return null;
                // First likewise needs the next theme to hold at least one session.
                return nextTheme.Sessions.First();
            }

            return sessionInfo.Theme.Sessions[index];
        }


        public static int GetGlobalIndex(this ISessionInfo sessionInfo)
        {
            // One-based: the first session in the curriculum's flat list gives 1, and a session
            // missing from the list gives 0.
            return sessionInfo.Curriculum.Sessions.IndexOf(sessionInfo) + 1;
        }

        public static string GetIndexPath(this ISessionInfo sessionInfo)
        {
            string chapterIndex = sessionInfo.Theme.Chapter.Index.ToString();
            string themeIndex = sessionInfo.Theme.Index.ToString();
            string sessionIndex = sessionInfo.Index.ToString();
            // Zero-based path: chapter 0, theme 1, session 2 gives 0.1.2, while GetHumanIndexPath
            // gives 1.2.3 for the same session.
            return chapterIndex + '.' + themeIndex + '.' + sessionIndex;
        }

        public static string GetHumanIndexPath(this ISessionInfo sessionInfo)
        {
            string chapterIndex = sessionInfo.Theme.Chapter.GetHumanIndex().ToString();
            string themeIndex = sessionInfo.Theme.GetHumanIndex().ToString();
            string humanIndex = sessionInfo.GetHumanIndex().ToString();
            return chapterIndex + '.' + themeIndex + '.' + humanIndex;
        }

        public static int GetIndexInChapter(this ISessionInfo sessionInfo)
        {
            int indexInChapter = 0;

            // Adds the session counts of every theme before this one, then the session's position
            // inside its own theme. With themes of 3 and 4 sessions, the second session of the
            // second theme gives 3 + 1 = 4. Themes are matched by reference, and if no theme
            // matches, the result is the chapter's total session count.
            foreach (IThemeInfo theme in sessionInfo.Theme.Chapter.Themes)
            {
                if (theme == sessionInfo.Theme)
                {
                    indexInChapter += theme.Sessions.IndexOf(sessionInfo);
                    break;
                }

                indexInChapter += theme.Sessions.Count;
            }

            return indexInChapter;
        }

        public static string GetHumanName(this ISessionInfo sessionInfo, HubConfig config)
        {
            // The first flag wins. With it set, the session above, in chapter index 1, reads 2.5.
            // The second flag gives the global theme number followed by the session number. With
            // neither flag set, the full human path is used.
            if (config.displayChapterAndSessionOnly)
            {
                string chapterIndex = sessionInfo.Theme.Chapter.GetHumanIndex().ToString();
                string humanIndex = (sessionInfo.GetIndexInChapter() + 1).ToString();
                return chapterIndex + '.' + humanIndex;
            }

            if (config.displayLevelNamesFromBeginning)
            {
                string globalHumanThemeIndex = sessionInfo.Theme.GetGlobalHumanIndex().ToString();
                string humanIndex = sessionInfo.GetHumanIndex().ToString();
                return globalHumanThemeIndex + '.' + humanIndex;
            }

            return sessionInfo.GetHumanIndexPath();
        }
    }
}
