/*
 * The two session modes for a number line: free sandbox or quiz.
 */
namespace VALROVIA.NumberLine
{
    public enum NumberLineGameMode
    {
        Sandbox,
        Quiz
    }
}
