/*
 * Exposes a single read-only Vector2 value for implementers to supply.
 */
using UnityEngine;

namespace TalreLin.School.Activities.Calligraphy_Quiz.Scripts
{
    public interface IVector2Value
    {
        Vector2 Value { get; }
    }
}
