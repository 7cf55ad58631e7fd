/*
 * Sandbox controller driven by WordProblemSandboxConfig, with the tool and help controls off.
 */
using TalreLin.School.Core.Activities.Sandbox;

namespace TalreLin.School.Activities.WordProblem_Sandbox
{
    public class WordProblem_Sandbox : ActivitySandboxController<WordProblemSandboxConfig>
    {
    }
}
