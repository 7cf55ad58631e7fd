/*
 * Draws a multiplication as a plain grid of equal rows, with separator lines every five rows and
 * every five columns. Compute empties the container and builds one row per multiplier unit, each
 * holding one block image per multiplicand unit. ComputeLines then rebuilds the separator lines in
 * their own container. Clear empties both containers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TalreLin.School.Core.Tools.Nums.Sushi.Scripts.Displayer.CanvasDisplayers
{
    public class BlockDisplayerCanvas : SushiDisplayer
    {
        [SerializeField]
        private GameObject subSushiPrefab;

        [SerializeField]
        private RectTransform container;

        [SerializeField]
        private RectTransform linesContainer;
        
        [SerializeField]
        private RectTransform horizontalLinePrefab;

        [SerializeField]
        private RectTransform verticalLinePrefab;

        [SerializeField]
        private Sprite blockTexture;

        public override void Compute(int _multiplier, int _multiplicand)
        {
            container.gameObject.ClearAllChild();

            for (int i = 0; i < _multiplier; i++)
            {
                // Every row is passed 10 as its value, so each gets the same weight 10 /
                // multiplier and the rows share the height equally.
                GameObject subSushiBlock = CreateSubSushiBlock(10, _multiplier, _multiplicand);
                subSushiBlock.transform.SetParent(container);
                subSushiBlock.transform.localPosition = Vector3.zero;
                subSushiBlock.transform.localScale = Vector3.one;
            }

            ComputeLines(_multiplier, _multiplicand);
        }

        private void ComputeLines(int _multiplier, int _multiplicand)
        {
            linesContainer.gameObject.ClearAllChild();

            // One line after every fifth row or column and none on the outer edge: multiplier 12
            // gives 2 lines, 10 gives 2 − 1 = 1, and 4 or 5 give none.
            int nbHorizontalLines = Mathf.FloorToInt(_multiplier / 5f);
            int nbVerticalLines = Mathf.FloorToInt(_multiplicand / 5f);

            if (_multiplier % 5 == 0)
                nbHorizontalLines--;

            if (_multiplicand % 5 == 0)
                nbVerticalLines--;

            // stepH is one row's share of the height and stepV one column's share of the width,
            // both in anchor units.
            float stepH = 1f / _multiplier;
            float stepV = 1f / _multiplicand;

            for (int i = 0; i < nbHorizontalLines; i++)
            {
                RectTransform horizontalLine = Instantiate(horizontalLinePrefab);
                horizontalLine.transform.SetParent(linesContainer);
                horizontalLine.transform.localScale = Vector3.one;
                horizontalLine.transform.localPosition = Vector3.zero;
                // The line sits after row (i+1)×5, counted from the bottom anchor; multiplier 12
                // puts lines at 5/12 and 10/12.
                float offsetY = (i + 1) * 5 * stepH;
                horizontalLine.anchorMin = new Vector2(0, offsetY);
                horizontalLine.anchorMax = new Vector2(1, offsetY);
                // Zero offsets collapse the line onto its anchors, and the AspectRatioFitter below
                // then gives it a thickness derived from its width.
                horizontalLine.offsetMin = Vector2.zero;
                horizontalLine.offsetMax = Vector2.zero;

                AspectRatioFitter aspectRatioFitter = horizontalLine.gameObject.AddComponent<AspectRatioFitter>();
                aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.WidthControlsHeight;
                // Height becomes width / (multiplicand × 10), so the line gets thinner as columns
                // are added.
                aspectRatioFitter.aspectRatio = _multiplicand * 10f;
            }

            for (int i = 0; i < nbVerticalLines; i++)
            {
                RectTransform verticalLine = Instantiate(verticalLinePrefab);
                verticalLine.transform.SetParent(linesContainer);
                verticalLine.transform.localScale = Vector3.one;
                verticalLine.transform.localPosition = Vector3.zero;
                // Columns are spaced by stepV.
                float offsetX = (i + 1) * 5 * stepV;
                verticalLine.anchorMin = new Vector2(offsetX, 0);
                verticalLine.anchorMax = new Vector2(offsetX, 1);
                verticalLine.offsetMin = Vector2.zero;
                verticalLine.offsetMax = Vector2.zero;

                AspectRatioFitter aspectRatioFitter = verticalLine.gameObject.AddComponent<AspectRatioFitter>();
                aspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;
                // Width becomes height × 0.1 / multiplier, which is 0.01 of the height for
                // multiplier 10.
                aspectRatioFitter.aspectRatio = 0.01f / (_multiplier / 10f);
            }
        }

        public override void Clear()
        {
            container.gameObject.ClearAllChild();
            linesContainer.gameObject.ClearAllChild();
        }


        private GameObject CreateSubSushiBlock(int _value, int _multiplier, int _multiplicand)
        {
            GameObject subSushi = Instantiate(subSushiPrefab);

            for (int i = 0; i < _multiplicand; i++)
            {
                GameObject go = new GameObject("sushiBody_" + _value + "*" + _multiplicand, typeof(RectTransform));
                Image image = go.AddComponent<Image>();
                image.sprite = blockTexture;
                image.preserveAspect = true;
                image.transform.SetParent(subSushi.transform);
                image.transform.localPosition = Vector3.zero;
            }

            LayoutElement layoutElement = subSushi.gameObject.AddComponent<LayoutElement>();
            layoutElement.flexibleHeight = (float)_value / (float)_multiplier;

            return subSushi;
        }
    }
}
