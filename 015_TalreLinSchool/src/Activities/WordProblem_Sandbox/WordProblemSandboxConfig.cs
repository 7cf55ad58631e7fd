/*
 * Configuration for the word problem sandbox; its constructor switches off ControlTool and
 * ControlHelp before the sandbox reads them.
 */
using TalreLin.School.Core.Activities;
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.WordProblem_Sandbox
{
    public class WordProblemSandboxConfig : ActivitySandboxConfig
    {
        public WordProblemSandboxConfig()
        {
            ControlTool = false;
            ControlHelp = false;
        }
    }
}
