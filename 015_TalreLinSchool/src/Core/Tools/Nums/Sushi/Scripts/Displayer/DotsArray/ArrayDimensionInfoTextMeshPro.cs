/*
 * Shows the dimension label with TextMeshPro. Text and color are stored by the base class and then
 * copied to the mesh, and the base position calculation is applied as the local position.
 */
using TMPro;
using UnityEngine;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.DotsArray
{
    public class ArrayDimensionInfoTextMeshPro : ArrayDimensionInfoBase
    {
        [SerializeField] private TextMeshPro textMeshPro;

        public override void SetText(string text)
        {
            base.SetText(text);
            textMeshPro.text = textToDisplay;
        }

        public override void SetTextColor(Color color)
        {
            base.SetTextColor(color);
            textMeshPro.color = textColor;
        }

        public override void RefreshPosition()
        {
            Vector2 position = CaulculatePosition();
            // The point is relative to the array's origin, so it is written to localPosition and
            // is meant for a label parented under the array.
            transform.localPosition = position;
        }
    }
}
