/*
 * Destroys children from the last index down to _firstChildrenToKeep, keeping that many leading
 * children; removal completes at the end of the frame.
 */
using UnityEngine;

namespace TalreLin.School.Utilities
{
    public static class TransformExtensions
    {
        public static void DestroyChildren(this Transform thisT, int _firstChildrenToKeep = 0)
        {
            for (int i = thisT.childCount - 1; i >= _firstChildrenToKeep; i--)
                UnityEngine.Object.Destroy(thisT.GetChild(i).gameObject);
        }
    }
}
