/*
 * Plain serializable data mirroring the curriculum tree, where chapters hold themes, themes hold
 * sessions and sessions hold activities, each keyed or named by strings. Lists start empty, so a
 * fresh object can be filled without null checks. Advancement type and achievement stay as raw
 * strings.
 */
using System;
using System.Collections.Generic;

namespace TalreLin.School.Core.Curriculum
{
    [Serializable]
    public class LDDatas
    {
        public List<LDChapterData> m_chapterDataList = new List<LDChapterData>();
    }

    [Serializable]
    public class LDChapterData
    {
        public List<LDThemeData> m_themeDataList = new List<LDThemeData>();
    }

    [Serializable]
    public class LDThemeData
    {
        public string m_key;
        public List<LDSessionData> m_sessionDataList = new List<LDSessionData>();
    }

    [Serializable]
    public class LDSessionData
    {
        public string m_key;
        public List<LDActivityData> m_activityDataList = new List<LDActivityData>();
    }

    [Serializable]
    public class LDActivityData
    {
        public string m_name;
        public string m_config;
        public string m_advancementType;
        public string m_achievement;
    }
}
