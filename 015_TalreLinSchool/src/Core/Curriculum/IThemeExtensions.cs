/*
 * Moves between themes across chapter boundaries and builds theme labels in the same three display
 * modes as the session names. Previous and Next step within the chapter's theme list. At the edge
 * of a chapter they fall back to the last or first theme of the neighbouring chapter, and they
 * return null at either end of the curriculum.
 */
using System.Linq;
using TalreLin.School.Hub;

namespace TalreLin.School.Core.Curriculum
{
    public static class IThemeExtensions
    {
        public static IThemeInfo Previous(this IThemeInfo themeInfo)
        {
            int previousIndex = themeInfo.Index - 1;
            bool previousIsInSameChapter = previousIndex >= 0 && previousIndex < themeInfo.Chapter.Themes.Count;

            if (!previousIsInSameChapter)
            {
                IChapterInfo previousChapter = themeInfo.Chapter.GetPrevious();
                if (previousChapter == null) return null;
                // Last here, and First in Next, need the neighbouring chapter to hold at least one
                // theme, or they throw.
                return previousChapter.Themes.Last();
            }

            return themeInfo.Chapter.Themes[previousIndex];
        }

        public static IThemeInfo Next(this IThemeInfo themeInfo)
        {
            int nextIndex = themeInfo.Index + 1;
            bool nextIsInSameChapter = nextIndex >= 0 && nextIndex < themeInfo.Chapter.Themes.Count;

            if (!nextIsInSameChapter)
            {
                IChapterInfo nextChapter = themeInfo.Chapter.GetNext();
                if (nextChapter == null) return null;
                return nextChapter.Themes.First();
            }

            return themeInfo.Chapter.Themes[nextIndex];
        }

        public static string GetIndexPath(this IThemeInfo theme, HubConfig config)
        {
            // Uses the same flag order as GetHumanName. The first mode gives the chapter number
            // alone, for example 2. The second gives the one-based global theme number. Otherwise
            // the label is chapter.theme, such as 2.3.
            if (config.displayChapterAndSessionOnly)
            {
                return (theme.ChapterIndex + 1).ToString();
            }
            
            if (config.displayLevelNamesFromBeginning)
            {
                return (theme.RootIndex + 1).ToString();
            }
        

            return (theme.ChapterIndex + 1) + "." + (theme.Index + 1);
        }

        public static int GetGlobalIndex(this IThemeInfo theme)
        {
            // Zero-based position in the flat theme list; GetGlobalHumanIndex adds one.
            return theme.Curriculum.Themes.IndexOf(theme);
        }

        public static int GetGlobalHumanIndex(this IThemeInfo theme)
        {
            return theme.GetGlobalIndex() + 1;
        }
    }
}
