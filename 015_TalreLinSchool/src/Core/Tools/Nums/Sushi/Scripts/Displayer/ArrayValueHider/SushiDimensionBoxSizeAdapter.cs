/*
 * Sizes a 3D BoxCollider from the inherited two-dimensional GetSize, with the depth fixed at
 * zSize.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public class SushiDimensionBoxSizeAdapter : ArrayDimensionInfoAutoSizerThreshold
    {
        [SerializeField]
        private float zSize = 1f;
        [SerializeField]
        private BoxCollider boxCollider;

        public override void RefreshSize()
        {
            var size = (Vector3)GetSize();
            // GetSize yields no depth, so z comes from the serialized field.
            size.z = zSize;
            boxCollider.size = size;
        }       
    }
}
