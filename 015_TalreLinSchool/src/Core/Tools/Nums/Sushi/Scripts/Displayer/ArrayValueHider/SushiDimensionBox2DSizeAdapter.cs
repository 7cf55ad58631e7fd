/*
 * Sizes a BoxCollider2D to the two-dimensional size that the inherited GetSize returns.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public class SushiDimensionBox2DSizeAdapter : ArrayDimensionInfoAutoSizerThreshold
    {
        [SerializeField]
        private BoxCollider2D boxCollider;

        public override void RefreshSize()
        {
            boxCollider.size = GetSize();
        }
    }
}
