/*
 * Groups SessionAggregatedInfo entries under a theme's display name and index path, which the
 * session-list builders consume.
 */
using System.Collections.Generic;
using TalreLin.School.Core.Curriculum;

namespace TalreLin.School.Hub.ScreenCreation
{
    public class ThemeAggregatedInfo
    {
        public readonly string name;
        public readonly string id;
        public readonly int accumulatedThemeIdx;
        public readonly List<SessionAggregatedInfo> aggregatedSessions = new List<SessionAggregatedInfo>();

        public ThemeAggregatedInfo(string name, string id, int accumulatedThemeIdx)
        {
            this.name = name;
            this.id = id;
            this.accumulatedThemeIdx = accumulatedThemeIdx;
        }

        /// <summary>
        /// Only accumulatedThemeIdx is compared; name, id and sessions are ignored. An instance of
        /// a derived type never compares equal.
        /// </summary>
        override public bool Equals(object obj)
        {
            if (obj == null || !obj.GetType().IsEquivalentTo(typeof(ThemeAggregatedInfo))) { return false; }
            return (this.accumulatedThemeIdx == (obj as ThemeAggregatedInfo).accumulatedThemeIdx);
        }
    }
}
