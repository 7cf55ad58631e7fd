/*
 * Adds a size helper for auto-sizers that scales each array axis by a factor, optionally capped
 * per axis.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray
{
    public abstract class ArrayDimensionInfoAutoSizerThreshold : ArrayDimensionInfoAutoSizerBase
    {
        [SerializeField] protected float factor = 1f;
        [SerializeField] protected Vector2Int maxDimensions = Vector2Int.zero;

        /// <summary>
        /// Returns zero unless both axes exceed 1. A maxDimensions component of 0 or less means no
        /// cap on that axis. For example, size (5,3), maxDimensions (4,0) and factor 2 give
        /// (min(5,4), 3) * 2 = (8,6).
        /// </summary>
        protected virtual Vector2 GetSize()
        {
            Vector2 factorSize = Vector2.zero;

            // Fake value for dimension <= 1 to let the user build or not the sushi
            if (arrayDimension.ArraySize.x > 1)
            {
                if (arrayDimension.ArraySize.y > 1)
                {
                    factorSize = new Vector2(maxDimensions.x > 0 ? Mathf.Min(arrayDimension.ArraySize.x, maxDimensions.x) : arrayDimension.ArraySize.x,
                        maxDimensions.y > 0 ? Mathf.Min(arrayDimension.ArraySize.y, maxDimensions.y) : arrayDimension.ArraySize.y) * factor;
                }
            }
            return factorSize;
        }
    }
}
