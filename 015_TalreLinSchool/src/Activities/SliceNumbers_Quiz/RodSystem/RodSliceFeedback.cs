/*
 * Serializable pair of a message string and a Color, with no logic.
 */
using UnityEngine;

namespace TalreLin.School.Activities.SliceNumbers_Quiz.RodSystem
{
    [System.Serializable]
    public class RodSliceFeedback
    {
        public string message;
        public Color color;
    }
}
