/*
 * Uses PzlFillerBase unchanged and declares no members of its own.
 */
using UnityEngine;
using VALROVIA.Core.Math;

namespace TalreLin.School.Activities.NoomPuzzle_Quiz.Scripts
{
    public class PzlFillerCpx : PzlFillerBase
    {
    }
}
