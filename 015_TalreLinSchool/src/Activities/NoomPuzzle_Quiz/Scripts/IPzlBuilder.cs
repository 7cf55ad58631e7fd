/*
 * Builds a PuzzleBase from a Texture2D supplied by the caller.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public interface IPzlBuilder
    {
        PuzzleBase Build(Texture2D _tex);
    }
}
