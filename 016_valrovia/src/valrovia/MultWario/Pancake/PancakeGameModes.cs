/*
 * Selects the pancake game mode: normal, challenge or quiz.
 */
namespace VALROVIA.MultWario.Pancake
{
    public enum PancakeGameModes
    {
        Normal,
        Challenge,
        Quiz
    }
}
