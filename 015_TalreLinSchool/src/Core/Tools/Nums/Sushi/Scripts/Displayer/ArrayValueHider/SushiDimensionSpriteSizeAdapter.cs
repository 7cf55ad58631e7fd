/*
 * Sets a SpriteRenderer's size from the inherited GetSize. The border is added only when the
 * arrayDimension's ArraySize exceeds 1 on both axes, so smaller arrays keep the plain size.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public class SushiDimensionSpriteSizeAdapter : ArrayDimensionInfoAutoSizerThreshold
    {
        [SerializeField]
        private SpriteRenderer spriteRenderer;
        [SerializeField]
        private Vector2 border = Vector2.zero;

        protected override Vector2 GetSize()
        {
            var size = base.GetSize();
            if (arrayDimension.ArraySize.x > 1 && arrayDimension.ArraySize.y > 1)
                size += border;

            return size;
        }

        public override void RefreshSize()
        {
            spriteRenderer.size = GetSize();
        }       
    }
}
