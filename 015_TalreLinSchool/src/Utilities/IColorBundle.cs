/*
 * Returns a color by name and takes a default color as a second argument.
 */
using UnityEngine;

namespace TalreLin.School.Utilities
{
    public interface IColorBundle
    {
        Color GetColor(string name, Color defaultColor);
    }
}
