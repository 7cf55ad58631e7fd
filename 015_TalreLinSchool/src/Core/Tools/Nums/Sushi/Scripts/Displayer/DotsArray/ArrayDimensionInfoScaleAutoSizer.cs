/*
 * Scales a root transform to the smaller array axis times factorSize, hiding it when either axis
 * is 1 or less.
 */
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray
{
    public class ArrayDimensionInfoScaleAutoSizer : ArrayDimensionInfoAutoSizerBase
    {
        [SerializeField] private Transform root;

        [SerializeField] private float factorSize = 1f;
        
        public override void RefreshSize()
        {
            // For example, size (4,3) with factorSize 0.5 gives a uniform scale of min(4,3)*0.5 =
            // 1.5. A size of (4,1) gives scale 0.
            float minDimension = Mathf.Min(arrayDimension.ArraySize.x, arrayDimension.ArraySize.y) * factorSize;

            if (arrayDimension.ArraySize.x <= 1 || arrayDimension.ArraySize.y <= 1)
            {
                minDimension = 0.0f;
            }

            root.transform.localScale = Vector3.one * minDimension;
        }
    }
}
