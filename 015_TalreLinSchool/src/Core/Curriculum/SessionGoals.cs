/*
 * Holds session goals in two forms: serialized data with a stored key, or fields from which the
 * key is computed.
 */
using System;

namespace TalreLin.School.Core.Curriculum
{
    [Serializable]
    public class SessionGoals
    {
        public string Key;
        public string Title;
        public string[] Goals;
    }

    public class SessionGoalsInfo
    {
        public int Grade;
        public int Chapter;
        public bool UseTheme;
        public int Theme;
        public int Session;
        public string[] Goals;
        public string Title;

        public string Key
        {
            get
            {
                // Theme joins the key only when UseTheme is set. Chapter 2, theme 1, session 5
                // gives Session_02_01_05, and without the theme it gives Session_02_05.
                if (!UseTheme)
                {
                    return $"Session_{Chapter:00}_{Session:00}";
                }

                return $"Session_{Chapter:00}_{Theme:00}_{Session:00}";
            }
        }
    }
}
