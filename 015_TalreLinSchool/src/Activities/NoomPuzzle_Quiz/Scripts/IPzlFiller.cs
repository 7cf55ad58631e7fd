/*
 * Accepts a PuzzleBase to work on through SetPzl.
 */
namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public interface IPzlFiller
    {
        void SetPzl(PuzzleBase _pzl);
    }
}
