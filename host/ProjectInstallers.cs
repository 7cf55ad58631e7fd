// The project-level installers that Unity's ProjectContext prefab would hold, with the settings assets they are handed.
// It grows as the parts that bind project services come into the build.
using Zenject;

namespace School.Host
{
    public static class ProjectInstallers
    {
        public static void Install(ProjectContext context)
        {
        }
    }
}
