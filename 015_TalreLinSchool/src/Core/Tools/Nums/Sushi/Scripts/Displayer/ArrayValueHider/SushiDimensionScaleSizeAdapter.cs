/*
 * Scales the object uniformly by the smaller array dimension times factorSize; a 3 by 5 array
 * gives 3 × 0.75 = 2.25.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public class SushiDimensionScaleSizeAdapter : SushiDimensionSizeAdapterBase
    {
        [SerializeField]
        private float factorSize = 0.75f;

        public override void AdaptSize(int dimensionX, int dimensionY)
        {
            var size = Mathf.Min(dimensionX, dimensionY) * factorSize;
            transform.localScale = Vector3.one * size;
        }
    }
}
