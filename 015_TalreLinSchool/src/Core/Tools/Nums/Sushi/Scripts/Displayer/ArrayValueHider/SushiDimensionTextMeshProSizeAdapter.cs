/*
 * Sets the TextMeshPro rect's sizeDelta to the inherited GetSize, so the text area follows the
 * array dimensions.
 */
using TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.ArrayValueHider
{
    public class SushiDimensionTextMeshProSizeAdapter : ArrayDimensionInfoAutoSizerThreshold
    {
        [SerializeField]
        private TMPro.TextMeshPro text;

        public override void RefreshSize()
        {
            text.rectTransform.sizeDelta = GetSize();
        }
    }
}
