// The project-level installers that Unity's ProjectContext prefab would hold, with the settings assets they are handed
// (shipped as data next to the parts, read through the stand-in's Resources). It grows as the parts that bind
// project services come into the build.
using UnityEngine;
using VALROVIA.Glocalization;
using Zenject;

namespace School.Host
{
    public static class ProjectInstallers
    {
        public static void Install(ProjectContext context)
        {
            // Localization: the account services installer installs it in the project context with these assets.
            context.ScriptableObjectInstallers = new ScriptableObjectInstaller[]
            {
                Resources.Load<GlocalizationScriptableInstaller>("Glocalization/GlocalizationScriptableInstaller"),
            };
        }
    }
}
