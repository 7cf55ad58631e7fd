/*
 * Lists the hub screens, from Main through the session, sandbox, quiz, book and report screens.
 */
namespace TalreLin.School.Hub.Navigation
{
    public enum ScreenType
    {
        Main,
        SessionBasic,
        SessionIntermediate,
        StartedSessions,
        StartedSandboxes,
        DefaultSandboxes,
        AllUsedQuizzesInLD,
        AllSessions,
        CompleteBooks,
        Report
    }
}
