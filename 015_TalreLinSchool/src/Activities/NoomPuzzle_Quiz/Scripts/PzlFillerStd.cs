/*
 * Uses PzlFillerBase unchanged and declares no members of its own.
 */
using UnityEngine;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public class PzlFillerStd : PzlFillerBase
    {
    }
}
