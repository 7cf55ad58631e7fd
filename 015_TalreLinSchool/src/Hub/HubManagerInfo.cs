/*
 * Holds one public flag recording whether the hub scene has started.
 */
using TalreLin.School.Core.Curriculum;

namespace TalreLin.School.Hub
{
    public class HubManagerInfo
    {
        public bool m_SceneHubHasBeenStarted;
    }
}
