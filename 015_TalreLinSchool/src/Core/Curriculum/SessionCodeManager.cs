/*
 * Converts between sessions and the numeric codes users see, following the same HubConfig display
 * flags as the session names. Encoding reuses GetHumanName. Decoding splits an integer into
 * decimal digits, walks the curriculum, and returns null whenever a part is out of range.
 */
using System.Linq;
using TalreLin.School.Hub;

namespace TalreLin.School.Core.Curriculum
{
    public class SessionCodeManager
    {
        private readonly ICurriculum curriculum;
        private readonly HubConfig hubConfig;

        public SessionCodeManager(ICurriculum curriculum, HubConfig hubConfig)
        {
            this.hubConfig = hubConfig;
            this.curriculum = curriculum;
        }

        private static string AddZeroToSecondDigit(string sessionCode)
        {
            // Only a two-part code whose second part is a single digit is padded, so 2.5 becomes
            // 2.05. Codes like 2.12 and three-part codes pass through unchanged.
            string[] navigationIndices = sessionCode.Split('.');

            // ignore chapter format
            if (navigationIndices.Length != 2 || navigationIndices[1].Length != 1)
            {
                return sessionCode;
            }

            return navigationIndices[0] + '.' + '0' + navigationIndices[1];
        }

        public string GetCodeFromSessionInfo(ISessionInfo sessionInfo)
        {
            string sessionCode =
                sessionInfo.GetHumanName(hubConfig);

            if (hubConfig.displayChapterAndSessionOnly)
            {
                sessionCode = AddZeroToSecondDigit(sessionCode);
            }

            return sessionCode;
        }

        /// <summary>
        /// Checks the flags in the same order as GetHumanName.
        /// </summary>
        public ISessionInfo GetSessionFromCode(int code)
        {
            if (hubConfig.displayChapterAndSessionOnly)
            {
                return GetSessionFromCodeFromChapterAndSessionOnly(code);
            }

            if (hubConfig.displayLevelNamesFromBeginning)
            {
                return GetSessionFromCodeFromBeginning(code);
            }
            
            return GetSessionFromCodeFromChapterThemeSession(code);
        }

        private ISessionInfo GetSessionFromCodeFromChapterThemeSession(int code)
        {
            // Hundreds are the chapter, tens the theme and units the session, all one-based. For
            // example, 213 gives chapter index 1, theme index 0 and session index 2. Theme and
            // session numbers must be single digits.
            int chapterIndex = (code / 100) - 1;
            if (chapterIndex < 0 || chapterIndex >= curriculum.Chapters.Count)
            {
                return null;
            }

            IChapterInfo selectedChapter = curriculum.Chapters[chapterIndex];

            int themeIndex = (((code % 100) / 10) - 1);
            if (themeIndex < 0 || themeIndex >= selectedChapter.Themes.Count)
            {
                return null;
            }

            IThemeInfo selectedTheme = selectedChapter.Themes[themeIndex];

            int sessionIndex = (code % 10) - 1;
            if (sessionIndex < 0 || sessionIndex >= selectedTheme.Sessions.Count)
            {
                return null;
            }

            return selectedTheme.Sessions[sessionIndex];
        }

        private ISessionInfo GetSessionFromCodeFromChapterAndSessionOnly(int code)
        {
            // The last two digits are the one-based position within the chapter. For example, 205
            // means chapter index 1 and in-chapter index 4. A code like 200 gives -1, which no
            // session matches, so the result is null.
            int sessionMachineNumber = (code % 100) - 1;
            int chapterIndex = (code / 100) - 1;
            if (chapterIndex < 0 || chapterIndex >= curriculum.Chapters.Count)
            {
                return null;
            }

            return curriculum.Chapters[chapterIndex]
                .Themes.SelectMany(themeInfo => themeInfo.Sessions)
                .FirstOrDefault(sessionInfo => sessionInfo.GetIndexInChapter() == sessionMachineNumber);
        }

        private ISessionInfo GetSessionFromCodeFromBeginning(int code)
        {
            // Every digit above the units is the one-based global theme number. For example, 123
            // gives theme index 11 and session index 2.
            int themeIndex = (code / 10) - 1;
            int themesBefore = 0;

            if (themeIndex < 0)
            {
                return null;
            }

            // Subtracts each chapter's theme count until the index fits. With chapters of 5 and 8
            // themes, index 11 lands at position 6 of the second chapter. An index past every
            // theme falls through to null.
            foreach (var chapter in curriculum.Chapters)
            {
                var themeCount = chapter.Themes.Count();
                if (themeIndex < themesBefore + themeCount)
                {
                    var sessionIndex = code % 10 - 1;
                    var theme = chapter.Themes[themeIndex - themesBefore];
                    if (sessionIndex < 0 || sessionIndex >= theme.Sessions.Count())
                    {
                        return null;
                    }

                    return theme.Sessions[sessionIndex];
                }

                themesBefore += themeCount;
            }

            return null;
        }
    }
}
