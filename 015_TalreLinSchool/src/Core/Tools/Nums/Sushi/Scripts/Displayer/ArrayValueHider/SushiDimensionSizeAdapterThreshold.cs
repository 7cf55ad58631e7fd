/*
 * Computes a size from two dimensions for derived adapters. It stays zero unless both dimensions
 * exceed 1, clamps each axis to maxDimensions when that cap is above 0, and then multiplies by
 * factor. Example: 12 by 3 with caps (10, 0) and factor 1 gives (10, 3).
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public abstract class SushiDimensionSizeAdapterThreshold : SushiDimensionSizeAdapterBase
    {
        [SerializeField]
        protected float factor = 1f;
        [SerializeField]
        protected Vector2Int maxDimensions = Vector2Int.zero;

        protected virtual Vector2 GetSize(int dimensionX, int dimensionY)
        {
            var size = Vector2.zero;
            if (dimensionX > 1 && dimensionY > 1)
                size = new Vector2(maxDimensions.x > 0 ? Mathf.Min(dimensionX, maxDimensions.x) : dimensionX,
                    (maxDimensions.y > 0 ? Mathf.Min(dimensionY, maxDimensions.y) : dimensionY))
                    * factor;
            return size;
        }
    }
}
